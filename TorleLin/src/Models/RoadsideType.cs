/*
 * Chooses how roadside assistance starts: by call, or by starting or resuming online.
 */
namespace TorleLin.Models
{
    public enum RoadsideType
    {
        ClickToCall,
        ResumeOnline,
        StartOnline
    }
}
