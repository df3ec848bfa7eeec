/*
 * Two lists of string entries, one for enrollments and one for unenrollments, each null until
 * assigned.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class PendingPaperlessChanges
    {
        public List<string> Enrollments { get; set; }
        public List<string> Unenrollments { get; set; }
    }
}
