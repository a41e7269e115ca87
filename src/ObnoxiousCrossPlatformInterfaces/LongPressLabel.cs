/*
 * A Xamarin.Forms Label that exposes long-press and click events. OnLongPress and OnClick raise
 * them and do nothing when no handler is attached.
 */
using Xamarin.Forms;
// ReSharper disable MemberCanBeMadeStatic.Global
// ReSharper disable UnusedMemberInSuper.Global

namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
    public class LongPressLabel : Label
    {

        public event GenericEvent LongPress;

        public void OnLongPress()
        {
            LongPress?.Invoke();
        }

        public event GenericEvent Click;

        public void OnClick()
        {
            Click?.Invoke();
        }
    }
}
