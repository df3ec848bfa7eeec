/*
 * Tells whether an EFT request is a signup, a modification or a removal.
 */
namespace TorleLin.Models
{
    public enum EftType
    {
        Signup,
        Modify,
        Removal
    }
}
