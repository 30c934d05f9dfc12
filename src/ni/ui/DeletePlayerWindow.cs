/*
 * Confirmation window that deletes the player at the index given by setPlayerIndex and, once it
 * closes, switches to player 0 through BaseBootManager.tryToChangePlayer.
 */
using AppGlobals;

namespace ni.ui
{
    public class DeletePlayerWindow : ConfirmationWindowMesh
    {
        private int myPlayerIndex = -1;

        public DeletePlayerWindow()
        {
        }

        override protected void onCreated()
        {
            base.onCreated();
            setFirstText("%DELETE_PLAYER?%");
            setActionButtonText("%DELETE_BTN%");
            setActionDelegate(() =>
            {
                // With the default index -1 the action only closes the window.
                if (myPlayerIndex >= 0)
                {
                    Globals.Tracker.DeletePlayer(myPlayerIndex);

                    setClosedDelegate(() =>
                    {
                        ni.core.BaseBootManager.tryToChangePlayer(0, null);
                    });
                }

                closeWindow();
            });
        }

        public void setPlayerIndex(int index)
        {
            myPlayerIndex = index;

            if (index >= 0)
            {
                setSecondText(Globals.Tracker.GetPlayerName(index));
            }
        }
    }
}
