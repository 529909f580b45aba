/*
 * Loads country names and phone prefixes from CSV files embedded in the assembly into observable
 * collections for binding. Each reader skips the header row, splits each line on plain commas and
 * trims quotes from one column. The country list picks its file from the app's current language
 * and falls back to English.
 */
using ZalriLia.App.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;

namespace ZalriLia.App.Helpers
{
    /// <summary>
    /// One row of the localized countries file: display name and ISO code.
    /// </summary>
    public class ID4Country
    {
        public string Name { get; set; }

        public string Iso { get; set; }
    }

    /// <summary>
    /// One row of the prefix file: ISO code and dialling prefix.
    /// </summary>
    public class ID4CountryPrefix
    {
        public string ISO { get; set; }

        public string Prefix { get; set; }

    }

    public static class ResourcesHelper
    {
        public static ObservableCollection<ID4CountryPrefix> GetCountriesPrefix()
        {
            ObservableCollection<ID4CountryPrefix> lstPrefixes = new ObservableCollection<ID4CountryPrefix>();

            var csvResourceName = "ZalriLia.App.Resources.Countries.country-codes.csv";
            // If the resource name does not match, the stream is null and an empty collection is
            // returned.
            Stream stream = Assembly.GetAssembly(typeof(ResourcesHelper)).GetManifestResourceStream(csvResourceName);
            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    int i = 0;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Row 0 is the header and is skipped.
                        if (i > 0)
                        {
                            var temp = line.Split(',');
                            // Column 0 is the ISO code and column 1 the prefix with its quotes
                            // trimmed. A line with fewer than two fields throws.
                            var prefix = new ID4CountryPrefix { ISO = temp[0] , Prefix = temp[1].Trim('"')};
                            lstPrefixes.Add(prefix);
                        }
                        i++;
                    }
                }
            }
            return lstPrefixes;
        }

        public static ObservableCollection<ID4Country> GetCountries()
        {
            ObservableCollection<ID4Country> lstCountries = new ObservableCollection<ID4Country>();
            string cultureCode = "en";

            // Only IT, FR, ES and DE have their own file; every other language reads the English
            // file.
            switch (AppViewModel.CurrentLanguage)
            {
                case Lib.Translations.Language.IT:  cultureCode = "it";      break;
                case Lib.Translations.Language.FR:  cultureCode = "fr";      break;
                case Lib.Translations.Language.ES:  cultureCode = "es";      break;
                case Lib.Translations.Language.DE:  cultureCode = "de";      break;
                default: cultureCode = "en";         break;
            }

            var csvResourceName = $"ZalriLia.App.Resources.Countries.{cultureCode}.countries.csv";
            Stream stream = Assembly.GetAssembly(typeof(ResourcesHelper)).GetManifestResourceStream(csvResourceName);
            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    int i = 0;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (i > 0)
                        {
                            var temp = line.Split(',');
                            // Column 1 is the quoted name and column 2 the ISO code, so each line
                            // needs at least three fields.
                            var country = new ID4Country { Iso = temp[2], Name = temp[1].Trim('"') };
                            lstCountries.Add(country);
                        }
                        i++;
                    }
                }
            }
            return lstCountries;
        }
    }
}
