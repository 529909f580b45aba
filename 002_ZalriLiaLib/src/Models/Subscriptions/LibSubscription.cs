/*
 * Links a plan, by PlanOid, to a machine id and a serial.
 */
using System;

namespace ZalriLia.Lib.Models.Subscriptions
{
    public class LibSubscription
    {
        public Guid PlanOid { get; set; }
        public string MachineId { get; set; }
        public string Serial { get; set; }
    }
}
