/*
 * Base behavior for editor toolbar windows. Optional Properties, Globals and Layers buttons set
 * the editor window's additional window type and then reveal it. A copy button puts the TitleText
 * text on the system clipboard. Dragging moves the window horizontally, kept between the screen's
 * left and right edges, and remembers the position in EditorConfig. Any button not found among the
 * children is skipped.
 */
using ni.game.based.ui;
using ni.game.based.text;
using UnityEngine;
using App.Math;
using AppGlobals;
using EditorFactories;
using EditorPanels;

namespace App.Editor.Panels
{
	public class ToolbarWindow : PanelStack
	{
		public ToolbarWindow()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			NIButton childByName = getChildByName<NIButton>("PropertiesButton");
			if (childByName != null)
			{
				childByName.addListener((NIButtonBase.onButtonPressed)delegate(NIButtonBase b)
				{
					CheatController.GetKeyCheats().editorWindow.SetAdditionalWindowType(ActionKind.Properties);
					CheatController.GetKeyCheats().editorWindow.RevealAdditionalWindow();
				});
			}
			NIButton childByName2 = getChildByName<NIButton>("GlobalsButton");
			if (childByName2 != null)
			{
				childByName2.addListener((NIButtonBase.onButtonPressed)delegate
				{
					CheatController.GetKeyCheats().editorWindow.SetAdditionalWindowType(ActionKind.Globals);
					CheatController.GetKeyCheats().editorWindow.RevealAdditionalWindow();
				});
			}
			NIButton childByName3 = getChildByName<NIButton>("LayersButton");
			if (childByName3 != null)
			{
				childByName3.addListener((NIButtonBase.onButtonPressed)delegate
				{
					CheatController.GetKeyCheats().editorWindow.SetAdditionalWindowType(ActionKind.Layers);
					CheatController.GetKeyCheats().editorWindow.RevealAdditionalWindow();
				});
			}
			NIButton childByName4 = getChildByName<NIButton>("CopyToClipboardButton");
			if (childByName4 != null)
			{
				childByName4.addListener(new NIButtonBase.onButtonPressed(onCopyToClipboardButtonPressed));
			}
		}

		protected override void onDrag(Vector3 startPosition, Vector3 endPosition)
		{
			// The drag end point is converted to world space and only its x is used. For example,
			// x 12 with a right edge at 10 becomes 10.
			float num = Globals.MainCamera().ScreenToWorldPoint(endPosition).x;
			if (num > ni.camera.CameraUtils.getRightTopPoint().x)
			{
				num = ni.camera.CameraUtils.getRightTopPoint().x;
			}
			else if (num < ni.camera.CameraUtils.getLeftTopPoint().x)
			{
				num = ni.camera.CameraUtils.getLeftTopPoint().x;
			}
			// WithX keeps the current y and z, so dragging never moves the window vertically.
			transform.position = TransformUtils.WithX(transform.position, num);
			// SetFloat saves by default, so every drag callback rewrites the config file.
			EditorConfig.SetFloat("AdditionalWindowPositionX", num);
		}

		private void onCopyToClipboardButtonPressed(NIButtonBase button)
		{
			TextObjectTMP childByName = getChildByName<TextObjectTMP>("TitleText");
			if (childByName != null)
			{
				// Copies the title currently shown, such as the object type or selection count, to
				// the operating system clipboard through Unity's GUIUtility.
				GUIUtility.systemCopyBuffer = childByName.getText();
			}
		}
	}
}
