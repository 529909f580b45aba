/*
 * Order request carrying a payment method, a transaction id, a token and the subscriptions
 * ordered; Subscriptions stays null until assigned.
 */
using System.Collections.Generic;

namespace ZalriLia.Lib.Models.Subscriptions
{
    public class LibNewOrder
    {
        public string PaymentMethod { get; set; }
        public string TransactionId { get; set; }
        public string Token { get; set; }

        public List<LibSubscription> Subscriptions { get; set; }

    }
}
