/*
 * Confirmation dialogs with an action and a cancel button found by the child names Action_button
 * and Cancel_button. The action button runs myActionDelegate without closing the window, while
 * cancel goes through closeWindow, which invokes myClosedDelegate and then destroys the window.
 * ConfirmationWindowMesh repeats the same wiring for NIButtonMesh children, on top of the NIButton
 * lookups done by the base. The four texts are set through named children.
 */
using ni.game.based.ui;
using ni.utils.str;
using App.Collections;

namespace ni.ui
{
	public class ConfirmationWindowBase : UIWindowBaseObject
	{
		protected VoidCallback myClosedDelegate;
		protected VoidCallback myActionDelegate;

		protected NIButton myActionButton;
		protected NIButton myCancelButton;

		protected override void onCreated()
		{
			base.onCreated();

			myActionButton = getChildByName<NIButton>("Action_button");
			if(myActionButton != null)
			{
				myActionButton.addListener((btn) => {
					// Does not close the window; callers destroy it themselves, as ComicsWindow
					// does.
					if(myActionDelegate != null)
						myActionDelegate.Invoke();
				});
			}

			myCancelButton = getChildByName<NIButton>("Cancel_button");
			if(myCancelButton != null)
			{
				myCancelButton.addListener((btn) => {
					closeWindow();
				});
			}
			
			setFirstText(string.Empty);
			setSecondText(string.Empty);
		}

		public void setActionDelegate(VoidCallback actionDelegate)
		{
			myActionDelegate = actionDelegate;
		}

		public void setClosedDelegate(VoidCallback closedDelegate)
		{
			myClosedDelegate = closedDelegate;
		}

		/// <summary>
		/// The closed delegate fires only through this method; calling destroy directly skips it.
		/// </summary>
		protected void closeWindow()
		{
			if(myClosedDelegate != null)
				myClosedDelegate.Invoke();

			destroy();
		}

		public void setFirstText(string text)
		{
			setText("FirstText", text, string.Empty);
		}

		public void setSecondText(string text)
		{
			setText("SecondText", text, string.Empty);
		}

		public void setActionButtonText(string text)
		{
			setText("ActionButtonText", text, string.Empty);
		}

		public void setCancelButtonText(string text)
		{
			setText("CancelButtonText", text, string.Empty);
		}

		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
		}
	}

	public class ConfirmationWindowMesh : ConfirmationWindowBase
	{
		protected NIButtonMesh myActionButtonMesh;
		protected NIButtonMesh myCancelButtonMesh;

		/// <summary>
		/// Base runs first, so NIButton children with these names are wired too, and NIButtonMesh
		/// children found here get the same handlers.
		/// </summary>
		protected override void onCreated()
		{
			base.onCreated();

			myActionButtonMesh = getChildByName<NIButtonMesh>("Action_button");
			if(myActionButtonMesh != null)
			{
				myActionButtonMesh.addListener((btn) => {
					if(myActionDelegate != null)
						myActionDelegate.Invoke();
				});
			}

			myCancelButtonMesh = getChildByName<NIButtonMesh>("Cancel_button");
			if(myCancelButtonMesh != null)
			{
				myCancelButtonMesh.addListener((btn) => {
					closeWindow();
				});
			}

			setFirstText(string.Empty);
			setSecondText(string.Empty);
		}

		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
		}
	}
}
