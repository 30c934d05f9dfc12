/*
 * Builds a color picker from the Prefabs/ColorPicker prefab, parents it to the shared canvas at
 * the origin, and returns its holder. Clicking TitleContainer/ColorImage destroys the prefab
 * instance, and each change of the ColorField input is parsed with
 * SerializerHelper.colorFromString and passed to onColorChanged.
 */
using UnityEngine;
using ni.game.based;
using ni.utils.str;
using UnityEngine.UI;
using ni.serialization;
using ni.ui.std;
using AppGlobals;
using HsvColorPicker.Components;

namespace ni.ui
{
	public class ColorPickerWindow
	{
		public static PrefabObject create(Color color, ColorCallback onColorChanged)
		{
			PrefabObject colorPicker = BaseObject.createObject<PrefabObject>();
			colorPicker.myResPath = Str.create("Prefabs/ColorPicker");
			colorPicker.createPrefab();
			colorPicker.transform.parent = UIHelper.getOrCreateCanvas().transform;
			colorPicker.transform.localPosition = new Vector3(0, 0, 0);

			// The prefab must contain the TitleContainer/ColorImage and ColorField children, with
			// ClickAction, InputField and ColorValueView components on them.
			Transform titleContainer = colorPicker.getPrefabInstance().transform.Find("TitleContainer");
			Transform colorImage = titleContainer.transform.Find("ColorImage");
			ClickAction clickAction = colorImage.GetComponent<ClickAction>();
			clickAction.addClickDelegate(() => {
				colorPicker.destroyPrefabInstance();
			});

			Transform colorTextField = colorPicker.getPrefabInstance().transform.Find("ColorField");


			InputField inputField = colorTextField.GetComponent<InputField>();
			inputField.onValueChanged.AddListener((ev) => {
				if(onColorChanged != null)
				{
					Color newColor = SerializerHelper.colorFromString(inputField.text);
					onColorChanged(newColor);
				}
			});

			ColorValueView textBoxControl = colorTextField.GetComponent<ColorValueView>();

			string colorString = SerializerHelper.stringFromColor(color);
			// Setting InputField.text raises onValueChanged, so onColorChanged also receives the
			// starting color; the ColorValueView is updated without notification.
			inputField.text = colorString;
			textBoxControl.setTextWithoutNotification(colorString);
			return colorPicker; 
		}
	}
}
