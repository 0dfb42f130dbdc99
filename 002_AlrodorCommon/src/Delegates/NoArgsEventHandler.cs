/*
 * Declares a parameterless event delegate that passes neither a sender nor any data.
 */
namespace Alrodor.Common.Delegates
{
    public delegate void NoArgsEventHandler();
}
