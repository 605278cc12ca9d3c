/*
 * Declares PersonalProvider, an abstract class with no members of its own.
 */
namespace Dorretec.AccountCenter.Profile
{
    public abstract class PersonalProvider
    {
    }
}
