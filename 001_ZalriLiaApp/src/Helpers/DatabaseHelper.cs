/*
 * Wraps the app's local SQLite store, reached through a platform ISQLite service, with four
 * tables: user credentials, a name/value settings table, cached dynamic structures and per-device
 * history records. Each method obtains a connection, runs its queries and closes that connection
 * in a finally block, so no connection is kept between calls. A connection request that fails with
 * a 'busy' message yields null, and most methods turn that into an early null, false, default or
 * empty result. CreateDatabase creates the tables that every other method queries, so it must run
 * first. Settings are stored as en-US text and converted back to the requested type on read.
 */
using ZalriLia.App.Interfaces;
using ZalriLia.App.Storage;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData.Customers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalriLia.App.Helpers
{
    public static class DatabaseHelper
    {
        #region DB Instance

        /// <summary>
        /// Returns the async connection from the platform ISQLite service. An exception whose
        /// message contains 'busy', in any letter case, yields null instead of an error. Any other
        /// failure is rethrown as a new Exception that carries only the original message, so
        /// callers lose the original type and stack trace.
        /// </summary>
        private static SQLiteAsyncConnection getAsyncDBInstance()
        {
            try
            {
                return DependencyService.Get<ISQLite>().GetAsyncConnection();
            }
            catch (Exception ex)
            {
                // Fake for IOS Freeze Movided to AsyncConnection
                if (ex.Message.ToLower().Contains("busy"))
                {
                    return null;
                }

                throw new Exception($"Error in 'DatabaseHelper.getDBInstance()':{ex.Message}");
            }
        }

        /// <summary>
        /// Synchronous twin of getAsyncDBInstance with the same busy-to-null rule: callers get an
        /// open connection, null, or an exception.
        /// </summary>
        private static SQLiteConnection getDBInstance()
        {
            try
            {
                return DependencyService.Get<ISQLite>().GetConnection();
            }
            catch (Exception ex)
            {
                // Fake for IOS Freeze Movided to AsyncConnection
                if (ex.Message.ToLower().Contains("busy"))
                {
                    return null;
                }

                throw new Exception($"Error in 'DatabaseHelper.getDBInstance()':{ex.Message}");
            }
        }

        #endregion

        #region Handle ETC datas

        /// <summary>
        /// Reads the 'AutoLogin' setting as a bool. A missing key, an unconvertible value or an
        /// unavailable connection all yield false, the default of bool.
        /// </summary>
        internal static async Task<bool> IsAutomaticLoginAsync()
        {
            return await DatabaseHelper.GetEtcValueAsync<bool>("AutoLogin");
        }

        internal static async Task SetAutomaticLoginAsync(bool value)
        {
            await DatabaseHelper.SetEtcValueAsync<bool>("AutoLogin", value);
        }

        /// <summary>
        /// Looks up a stored user by exact USR match. SQLite's '=' compares text case-sensitively,
        /// unlike the LIKE used for settings. Returns the first matching row, or null when there is
        /// none or no connection could be had. The finally block closes the connection even on the
        /// early null return.
        /// </summary>
        internal static User GetCredentials(string user)
        {
            var db = getDBInstance();

            try
            {
                if (db == null)
                {
                    return null;
                }
                // The user name is bound to the ? parameter as a value, not spliced into the SQL
                // text.
                string str = $"SELECT * FROM {nameof(User)} where {nameof(User.USR)} = ?";

                List<User> credentials = db.Query<User>(str, user);

                if (credentials.Count > 0)
                {
                    return credentials[0];
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.GetCredential()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Async form of GetCredentials with the same exact matching and null rules. The connection
        /// is closed asynchronously in finally.
        /// </summary>
        internal static async Task<User> GetCredentialsAsync(string user)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return null;
                }
                string str = $"SELECT * FROM {nameof(User)} where {nameof(User.USR)} = ?";

                List<User> credentials = await db.QueryAsync<User>(str, user);

                if (credentials.Count > 0)
                {
                    return credentials[0];
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.GetCredential()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Deletes every settings row whose Name matches the lowercased name. SQLite's LIKE ignores
        /// ASCII case, so a row stored as 'AutoLogin' is also removed by 'autologin'. A % or _ in
        /// the name acts as a LIKE wildcard and can match several rows.
        /// </summary>
        public static async Task DeleteValueAsync(string name)
        {
            var db = getAsyncDBInstance();

            try
            {
                // The ?. operator inside the interpolation turns a null name into an empty string
                // instead of throwing.
                string searchedName = $"{name?.ToLower()}";

                await db.ExecuteAsync($"DELETE FROM {nameof(AppEtc)} where {nameof(AppEtc.Name)} like ?", searchedName);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.DeleteValueAsync()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Synchronous form of DeleteValueAsync with the same LIKE matching. Failures are rethrown
        /// wrapped in a new Exception that carries only the message.
        /// </summary>
        public static void DeleteValue(string name)
        {
            var db = getDBInstance();

            try
            {
                string searchedName = $"{name?.ToLower()}";

                db.Execute($"DELETE FROM {nameof(AppEtc)} where {nameof(AppEtc.Name)} like ?", searchedName);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.DeleteValue()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Stores value as text under name. It overwrites the first row whose Name matches under
        /// case-insensitive LIKE, or otherwise inserts a new row that keeps name's original casing.
        /// Every failure, in the lookup or in the write, is swallowed, so callers cannot tell
        /// whether the value was saved.
        /// </summary>
        public static void SetEtcValue<T>(string name, T value)
        {
            var db = getDBInstance();

            try
            {
                string searchedName = $"{name?.ToLower()}";

                // Formatting with en-US keeps the stored text independent of the device culture.
                // For example, 1.5 is stored as "1.5" even where the culture writes 1,5, and true
                // is stored as "True". The readers convert it back with the same culture.
                string strValue = $"{Convert.ChangeType(value, typeof(string), new CultureInfo("en-us"))}";

                // Find by name
                List<AppEtc> records = db.Query<AppEtc>($"SELECT * FROM {nameof(AppEtc)}  where {nameof(AppEtc.Name)} like ?", searchedName);

                // When several rows match, only the first one returned is overwritten.
                if (records.Count > 0)
                {
                    // name present, overwrite
                    records[0].Value = strValue;
                    db.Update(records[0], typeof(AppEtc));//update existing record
                }
                else
                {
                    var dataSet = new AppEtc()
                    {
                        Name = name,
                        Value = strValue
                    };

                    db.Insert(dataSet, typeof(AppEtc)); //insert new record
                }
            }
            catch (Exception)
            {
                // Skip exception
            }
            finally
            {
                if (db != null)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Async upsert that matches SetEtcValue. Here a null value is stored as an empty string.
        /// The return after the update stops the insert below from also running.
        /// </summary>
        public static async Task SetEtcValueAsync<T>(string name, T value)
        {
            var db = getAsyncDBInstance();

            try
            {
                string searchedName = $"{name?.ToLower()}";

                string strValue = string.Empty;

                if (value != null)
                {
                    strValue = $"{Convert.ChangeType(value, typeof(string), new CultureInfo("en-us"))}";
                }

                // Find by name
                List<AppEtc> records = await db.QueryAsync<AppEtc>($"SELECT * FROM {nameof(AppEtc)} where {nameof(AppEtc.Name)} like ?", searchedName);

                if (records != null && records.Count > 0)
                {
                    // name present, overwrite
                    records[0].Value = strValue;
                    await db.UpdateAsync(records[0], typeof(AppEtc));//update existing record
                    return;
                }

                // Insert new record 
                var dataSet = new AppEtc()
                {
                    Name = name,
                    Value = strValue
                };

                await db.InsertAsync(dataSet, typeof(AppEtc)); //insert new record
            }
            catch (Exception)
            {
                // Skip exception
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Reads the setting and converts its text to T with en-US culture: stored "True" becomes
        /// true for bool, and "1.5" becomes 1.5 for double. A missing row returns defaultValue
        /// without storing it. Any error, such as text that cannot be converted to T, also returns
        /// defaultValue. When no connection is available, the method returns default(T), not
        /// defaultValue.
        /// </summary>
        public static async Task<T> GetEtcValueAsync<T>(string name, T defaultValue = default(T))
        {
            var db = getAsyncDBInstance();

            try
            {
                string searchedName = $"{name?.ToLower()}";

                if (db == null)
                {
                    return default(T);
                }

                // Find by name
                List<AppEtc> records = await db.QueryAsync<AppEtc>($"SELECT * FROM {nameof(AppEtc)} where {nameof(AppEtc.Name)} like ?", searchedName);

                if (records.Count > 0)
                {
                    // Name present
                    string val = records[0].Value;

                    return (T)Convert.ChangeType(val, typeof(T), new CultureInfo("en-us"));
                }
                else
                {
                    var dataSet = new AppEtc()
                    {
                        Name = name,
                        Value = $"{Convert.ChangeType(defaultValue, typeof(string), new CultureInfo("en-us"))}"
                    };

                    return defaultValue;
                }
            }
            catch
            {
                return defaultValue;
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Synchronous read with the same conversion and fallback rules as GetEtcValueAsync, with
        /// one difference: a missing key is inserted with defaultValue's en-US text, so the next
        /// read finds a row. As in the async version, an unavailable connection yields default(T).
        /// </summary>
        public static T GetEtcValue<T>(string name, T defaultValue = default(T))
        {
            var db = getDBInstance();

            try
            {
                string searchedName = $"{name?.ToLower()}";

                if (db == null)
                {
                    return default(T);
                }

                // Find by name
                List<AppEtc> records = db.Query<AppEtc>($"SELECT * FROM {nameof(AppEtc)} where {nameof(AppEtc.Name)} like ?", searchedName);

                if (records.Count > 0)
                {
                    // Name present
                    string val = records[0].Value;

                    return (T)Convert.ChangeType(val, typeof(T), new CultureInfo("en-us"));
                }
                else
                {
                    var dataSet = new AppEtc()
                    {
                        Name = name,
                        Value = $"{Convert.ChangeType(defaultValue, typeof(string), new CultureInfo("en-us"))}"
                    };

                    // The stored row keeps name's original casing. Later lookups still find it
                    // because LIKE ignores ASCII case.
                    db.Insert(dataSet, typeof(AppEtc)); //insert new record
                    return defaultValue;
                }
            }
            catch
            {
                return defaultValue;
            }
            finally
            {
                if (db != null)
                {
                    db.Close();
                }
            }
        }

        #endregion

        #region User

        /// <summary>
        /// Creates the User, AppEtc, ID4DynamicStructures and DeviceHistory tables, which every
        /// other method here reads or writes. In sqlite-net, CreateTable leaves an existing table
        /// and its rows in place, so repeated calls keep stored data. With no connection, the
        /// method returns without creating anything.
        /// </summary>
        public static void CreateDatabase()
        {
            var db = getDBInstance();

            try
            {
                if (db == null)
                {
                    return;
                }

                db.CreateTable<User>();
                db.CreateTable<AppEtc>();
                db.CreateTable<ID4DynamicStructures>();
                db.CreateTable<DeviceHistory>();
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.CreateDatabase()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Copies the profile fields of customer onto the stored user whose USR equals
        /// customer.Email, saves that user and returns it. A null customer, no connection, no
        /// matching user and any error all return null, so a null result does not say which case
        /// occurred.
        /// </summary>
        internal static async Task<User> UpdateCustomerDataAsync(Customer customer)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null || customer == null)
                {
                    return null;
                }

                string str = $"SELECT * FROM {nameof(User)} where {nameof(User.USR)} = ?";

                // The email is bound as the USR value, so the stored user name must equal the
                // email exactly, including case.
                List<User> users = await db.QueryAsync<User>(str, customer.Email);

                if (users.Count > 0)
                {
                    User updateUser = users[0];

                    updateUser.TaxCode = customer.TaxCode;
                    updateUser.VAT = customer.VAT;
                    updateUser.ZipCode = customer.ZipCode;
                    updateUser.CountryId = customer.CountryId;
                    updateUser.City = customer.City;
                    updateUser.Address = customer.Address;
                    updateUser.CompanyName = customer.CompanyName;
                    updateUser.CountryPrefix = customer.CountryPrefix;
                    updateUser.Telephone = customer.Telephone;
                    updateUser.IsOwner = customer.IsOwner;
                    updateUser.IsProfileCompleted = customer.IsProfileCompleted;
                    updateUser.IsOperator = customer.IsOperator;
                    updateUser.FirstName = customer.FirstName;
                    updateUser.LastName = customer.LastName;

                    await db.UpdateAsync(users[0], typeof(User));

                    return users[0];
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }


        /// <summary>
        /// Sets the password of the user whose USR equals usr and returns the updated row. It
        /// returns null when there is no such user or no connection. Any other failure is rethrown
        /// with only its message text.
        /// </summary>
        internal static async Task<User> UpdateUserPassword(string usr, string pwd)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return null;
                }

                string str = $"SELECT * FROM {nameof(User)} where {nameof(User.USR)} = ?";

                List<User> users = await db.QueryAsync<User>(str, usr);

                if (users.Count > 0)
                {
                    users[0].USR = usr;
                    users[0].Password = pwd;

                    await db.UpdateAsync(users[0], typeof(User));

                    return users[0];
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.SaveCredential()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Replaces the token of the matching user and sets its expiry to 23 hours after the
        /// device's local time. For example, a token saved at 10:00 expires at 09:00 the next day.
        /// Returns true only when a row was updated; no connection, no match or any error gives
        /// false.
        /// </summary>
        internal static async Task<bool> UpdateTokenAsync(string usr, string token)
        {
            var db = getAsyncDBInstance();

            try
            {
                if(db == null)
                {
                    return false;
                }
                string str = $"SELECT * FROM {nameof(User)} where {nameof(User.USR)} = ?";

                List<User> users = await db.QueryAsync<User>($"{str}", usr);

                if(users.Count > 0)
                {
                    users[0].Token = token;
                    users[0].TokenExpire = DateTime.Now.AddHours(23);

                    await db.UpdateAsync(users[0], typeof(User));
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Upserts the credentials for usr. On update, the existing row gets a new token, login
        /// method, remember flag, password and language, and its profile fields stay as they were.
        /// Otherwise a new row is inserted with the same values. In both cases TokenExpire is set
        /// to local now plus 23 hours, as in UpdateTokenAsync.
        /// </summary>
        internal static async Task<User> SaveCredentialAsync(string usr, string pwd, string token, LoginMethod method, bool remember, string language)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return null;
                }

                string str = $"SELECT * FROM {nameof(User)} where {nameof(User.USR)} = ?";

                var users = await db.QueryAsync<User>($"{str}", usr);

                if (users.Count > 0)
                {
                    users[0].USR = usr;
                    users[0].Token = token;
                    users[0].LoggedWith = method;
                    users[0].RememberMe = remember;
                    users[0].Password = pwd;
                    users[0].Language = language;
                    users[0].TokenExpire = DateTime.Now.AddHours(23);

                    await db.UpdateAsync(users[0], typeof(User));

                    return users[0];
                }
                else
                {
                    User newUSer = new User();

                    newUSer.USR = usr;
                    newUSer.Token = token;
                    newUSer.LoggedWith = method;
                    newUSer.RememberMe = remember;
                    newUSer.Language = language;
                    newUSer.Password = pwd;
                    newUSer.TokenExpire = DateTime.Now.AddHours(23);

                    // With no explicit type given, the table is chosen from the object's runtime
                    // type, which is User here.
                    await db.InsertAsync(newUSer);

                    return newUSer;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.SaveCredential()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Clears the token and sets RememberMe on only the first row of an unfiltered User query,
        /// without matching any user name. The query has no ORDER BY, so if several users are
        /// stored, the row changed is whichever one SQLite returns first.
        /// </summary>
        internal static async Task LogoutAsync(bool remember = false)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return;
                }

                List<User> users = await db.QueryAsync<User>($"SELECT * FROM {nameof(User)}");

                if (users.Count > 0)
                {
                    users[0].Token = "";
                    users[0].RememberMe = remember;

                    await db.UpdateAsync(users[0], typeof(User));
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.Logout()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        #endregion

        #region Structures

        /// <summary>
        /// Upserts cached structure content keyed by family id and structure version. The lookup
        /// and the insert each open and close their own connection, while this method holds a
        /// further connection for the update. The values written to FamilyId and StructVersion
        /// equal the ones just matched, so the row keeps its key.
        /// </summary>
        internal static async Task<ID4DynamicStructures> UpdateStructuresAsync(byte familiyId, byte structVersion, ushort mobileVersion, string content, byte language)
        {
            var db = getAsyncDBInstance();

            try
            {
                var structures = await GetStructuresAsync(familiyId, structVersion);

                /// Update if present...
                if (structures != null)
                {
                    structures.Content = content;
                    structures.FamilyId = familiyId;
                    structures.MobileVersion = mobileVersion;
                    structures.StructVersion = structVersion;
                    structures.Language = language;

                    await db.UpdateAsync(structures, typeof(ID4DynamicStructures));
                }
                else
                {
                    // ... otherwise store the new one..
                    structures = await InsertStructuresAsync(familiyId, structVersion, mobileVersion, content, language);
                }

                return structures;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.GetStructuresAsync()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Inserts a new structures row without checking for an existing one with the same family
        /// id and version. UpdateStructuresAsync calls it only after GetStructuresAsync has found
        /// no match.
        /// </summary>
        internal static async Task<ID4DynamicStructures> InsertStructuresAsync(byte familiyId, byte structVersion, ushort mobileVersion, string content, byte language)
        {
            var db = getAsyncDBInstance();

            try
            {
                var structures = new ID4DynamicStructures()
                {
                    Content = content,
                    FamilyId = familiyId,
                    MobileVersion = mobileVersion,
                    StructVersion = structVersion,
                    Language = language
                };

                await db.InsertAsync(structures, typeof(ID4DynamicStructures));

                return structures;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.GetStructuresAsync()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        #endregion


        #region Device History

        /// <summary>
        /// Deletes all history rows whose Device matches serial under LIKE, so the match ignores
        /// ASCII case.
        /// </summary>
        internal static async Task ClearHistoryAsync(string serial)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return;
                }

                await db.ExecuteAsync("DELETE FROM DeviceHistory WHERE Device like ?", serial);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.InsertHistoryData()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// The filter uses the serial and the numeric timestamp derived from historyTime.
        /// </summary>
        internal static async Task<DeviceHistory> GetHistoryData(string serial, DateTime historyTime)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return null;
                }

                // The timestamp from APIHelper.CurrentTimestamp is written straight into the SQL
                // text, while the serial is bound as a parameter. InsertHistoryData stores
                // TimeStamp with the same function, so a row saved for a given historyTime is
                // found again by an equal historyTime. Returns the first match or null.
                string str = $"SELECT * FROM {nameof(DeviceHistory)} WHERE {nameof(DeviceHistory.TimeStamp)} = {APIHelper.CurrentTimestamp(historyTime)} AND {nameof(DeviceHistory.Device)} LIKE ?";

                List<DeviceHistory> histories = await db.QueryAsync<DeviceHistory>(str, serial);

                if (histories != null && histories.Count > 0)
                {
                    return histories[0];
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.InsertHistoryData()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }
        /// <summary>
        /// A null payload returns null without writing anything. When a row of the same device with
        /// the same timestamp already exists, it is returned unchanged and the new payload and status
        /// are not stored.
        /// Any error also returns null.
        /// </summary>
        internal static async Task<DeviceHistory> InsertHistoryData(string serial, DateTime historyTime, byte[] payload, EnumDeviceStatus status)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null || payload == null)
                {
                    return null;
                }

                // GetHistoryData opens and closes its own connection while db stays open here. Its
                // result decides between inserting a new row and returning the stored one.
                var history = await GetHistoryData(serial, historyTime);

                if (history == null)
                {
                    // TimeStamp comes from historyTime through the same function that
                    // GetHistoryData filters on. This is what lets the duplicate check find rows
                    // written by earlier calls.
                    history = new DeviceHistory()
                    {
                        Device = serial,
                        HistoryTime = historyTime,
                        Payload = payload,
                        Status = status,
                        TimeStamp = APIHelper.CurrentTimestamp(historyTime)
                    };

                    await db.InsertAsync(history, typeof(DeviceHistory));
                }

                return history;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Returns every history row for the serial, matched with LIKE so ASCII case is ignored,
        /// oldest HistoryTime first. An unavailable connection returns an empty list rather than
        /// null, so callers can iterate the result directly. Other failures are rethrown with only
        /// the message.
        /// </summary>
        internal static async Task<List<DeviceHistory>> GetCurrentHistoryForDeviceAsync(string Serial)
        {
            var db = getAsyncDBInstance();

            try
            {
                if (db == null)
                {
                    return new List<DeviceHistory>();
                }

                string str = $"SELECT * FROM {nameof(DeviceHistory)} WHERE {nameof(DeviceHistory.Device)} LIKE ? ORDER BY {nameof(DeviceHistory.HistoryTime)} ASC";

                return await db.QueryAsync<DeviceHistory>(str, Serial);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.GetCurrentHistoryForDeviceAsync()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Returns the first cached structures row for the family id and structure version, or
        /// null. Both values are bytes, so interpolating them into the SQL yields plain numbers
        /// from 0 to 255. For example, family 3 with version 12 gives 'FamilyId = 3 AND
        /// StructVersion = 12'.
        /// </summary>
        internal static async Task<ID4DynamicStructures> GetStructuresAsync(byte familiyId, byte structVersion)
        {
            var db = getAsyncDBInstance();

            try
            {
                string str = $"SELECT * FROM {nameof(ID4DynamicStructures)} WHERE " +
                    $"{nameof(ID4DynamicStructures.FamilyId)} = {familiyId} " +
                    $"AND {nameof(ID4DynamicStructures.StructVersion)} = {structVersion}";

                List<ID4DynamicStructures> lsStructures = await db.QueryAsync<ID4DynamicStructures>(str);

                if (lsStructures.Count > 0)
                {
                    return lsStructures[0];
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"Error in 'DatabaseHelper.GetStructuresAsync()':{ex.Message}");
            }
            finally
            {
                if (db != null)
                {
                    await db.CloseAsync();
                }
            }
        }

        #endregion
    }
}
