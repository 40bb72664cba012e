/*
 * Base class for objects that get callbacks: a button click with the clicking Messenger, and the
 * yes/no result of a confirmation popup, both ignored by default.
 */
using System.Linq;

namespace Cars
{
    public class Messenger
    {
        public virtual void ButtonClicked(int button, Messenger clicker)
        {

        }

        public const int Flag_MoveCamera = 1;

        // Call back from Sure popup
        public virtual void SureResult(bool bResult, int passParam)
        {
            // Most people will ignore
        }

        public const int Flag_Close = 1;
    }
}
