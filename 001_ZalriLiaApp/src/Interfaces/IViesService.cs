/*
 * Checks a VAT number for a country code asynchronously, and separately returns a country string.
 */
using System.Threading.Tasks;

namespace ZalriLia.App.Interfaces
{
    public interface IViesService
    {
        Task<string> CheckVat(string countryCode, string Vat);

        string GetCountry();
    }
}
