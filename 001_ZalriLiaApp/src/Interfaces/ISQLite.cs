using SQLite;

namespace ZalriLia.App.Interfaces
{
    /// <summary>
    /// Interface to enable SQLite in NORROVAN application 
    /// </summary>
    public interface ISQLite
    {
        /// <summary>
        /// Close the connection to SQLite
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// Get the SQLite connection
        /// </summary>
        /// <returns>SQLite connection</returns>
        SQLiteConnection GetConnection();

        /// <summary>
        /// Get the SQLite asynchronous connection
        /// </summary>
        /// <returns>SQLite asynchronous connection</returns>
        SQLiteAsyncConnection GetAsyncConnection();

        /// <summary>
        /// Delete the SQLite database
        /// </summary>
        void DeleteDatabase();
    }
}
