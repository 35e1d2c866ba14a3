// Stand-in for the namespace Ixtarel.UI, which the game names only in using lines: a namespace exists in another
// assembly only through a public type, so it holds this one empty class and nothing else.
namespace Ixtarel.UI
{
    public static class IxtarelUI
    {
    }
}
