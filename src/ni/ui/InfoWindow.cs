/*
 * Message window with head and info texts; its OK button runs the optional closed delegate and
 * then destroys the window.
 */
using App.Collections;

namespace ni.ui
{
    public class InfoWindow : UIWindowBase
    {
        private VoidCallback myClosedDelegate;

        public InfoWindow()
        {
        }

        override protected void onCreated()
        {
            base.onCreated();
			var b = getChildByName<ni.game.based.ui.NIButtonMesh>("OK_button");
            if (b != null)
            {
                b.addListener((ni.game.based.ui.NIButtonBaseMesh btn) =>
                {
                    if (myClosedDelegate != null)
                    {
                        myClosedDelegate();
                    }

                    destroy();
                });
            }
        }

        public void setHeadText(string text)
        {
            // Writes to the child named headText; setInfoText writes to infoText.
            setText("headText", text, string.Empty);
        }

        public void setInfoText(string text)
        {
            setText("infoText", text, string.Empty);
        }

        public void setClosedDelegate(VoidCallback closedDelegate)
        {
            myClosedDelegate = closedDelegate;
        }
    }
}
