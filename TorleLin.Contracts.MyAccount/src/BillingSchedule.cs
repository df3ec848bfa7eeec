/*
 * Payment schedule model: a list of rows whose due date and amount are both kept as display
 * strings, a service-charge message paired with its ShowServiceChargeMessage flag, and label and
 * heading text.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class BillingSchedule
    {
        public List<BillingScheduleItem> Items { get; set; }
        public bool ShowServiceChargeMessage { get; set; }
        public string ServiceChargeMessage { get; set; }
        public string DueDateLabel { get; set; }
        public string HeadingInfo { get; set; }
    }

    public class BillingScheduleItem
    {
        public string DueDate { get; set; }
        public string DueAmount { get; set; }
    }
}
