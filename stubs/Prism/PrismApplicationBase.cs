// Stand-in for Prism.Forms' PrismApplicationBase (the package is not served here).
// The app only reads the current Application through it, so it is a plain Forms Application.
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
    }
}
