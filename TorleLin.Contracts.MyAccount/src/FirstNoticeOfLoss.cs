/*
 * Loss report payload: the loss date as a DateTime, and the policy number, insured email, loss
 * city, state and county, and phone number, all as plain text.
 */
using System;

namespace TorleLin.Contracts.MyAccount
{
    public class FirstNoticeOfLoss
    {
        public DateTime DateOfLoss { get; set; }
        public string PolicyNumber { get; set; }
        public string InsuredEmail { get; set; }
        public string LossLocationCity { get; set; }
        public string LossLocationState { get; set; }
        public string LossLocationCounty { get; set; }
        public string PhoneNumber { get; set; }
    }
}
