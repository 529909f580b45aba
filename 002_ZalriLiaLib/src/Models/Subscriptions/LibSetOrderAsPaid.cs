/*
 * Request body that names, by transaction id, the order to mark as paid.
 */
namespace ZalriLia.Lib.Models.Subscriptions
{
    public class LibSetOrderAsPaid
    {
        public string TransactionId { get; set; }
    }
}
