/*
 * Contact-form payload: recipient, company and preferred contact method as enum values, the
 * sender's free-text name, email, phone, policy number, subject and message, a numeric CustomerId
 * and an IsAuthenticated flag.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class ContactSubmission
    {
        public ContactEmailRecipientType Recipient { get; set; }
        public CompanyType Company { get; set; }
        public ContactMethod PreferredContact { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string PolicyNumber { get; set; }
        public string Message { get; set; }
        public long CustomerId { get; set; }
        public string Subject { get; set; }
        public bool IsAuthenticated { get; set; }
    }
}
