/*
 * Builds a Unity Dropdown entirely in code and exposes it through the same IControlStd layout
 * calls as the other std controls. _init must run once on a fresh component: it creates the
 * caption label and arrow, then an inactive scroll-rect template holding a masked viewport, a
 * content area, one sample toggle item and a vertical scrollbar, and finally hands the template,
 * caption text and item text to the Dropdown base. setCaptionText writes through the label field,
 * so it works only after _init.
 */
using App.Math;
using AppGlobals;
using Events;
using ni.utils.str;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std {
public class DropdownStd : Dropdown, IControlStd {
	/// <summary>
	/// Asset paths for the arrow and checkmark sprites, built once and shared by every dropdown.
	/// </summary>
	private static readonly Str str_arrow = Str.create("Textures/ui/std/DropdownArrow");
	private static readonly Str str_check = Str.create("Textures/ui/std/CheckMark");

	/// <summary>
	/// Caption label created in _init; null until then.
	/// </summary>
	public TextStd label;
	
	/// <summary>
	/// Filled on the first getRectTransform call and reused afterwards.
	/// </summary>
	private RectTransform myRectTransform;
	
	public void _init() {
		setPivot(new Vector2(0, 1));
		label = UIHelper.createText("Label");
		TransformUtils.AttachChild(gameObject, label.gameObject, false);
		label.setAlignment(AlignmentStd.StretchStretch);
		label.setRectTransformOffsets(new Vector2(10, 6), new Vector2(25, 7));
		label.color = new Color(0.25f, 0.25f, 0.25f, 1);
		label.font = FontSettings.LoadFont(Str.create("Arial"));
		// The Dropdown base writes the selected option's text into captionText, so it must point
		// at the same Text as label.
		captionText = label.gameObject.GetComponent<Text>();

		image = gameObject.AddComponent<ImageStd>();
		ImageStd arrow = UIHelper.createImage("Arrow");
		TransformUtils.AttachChild(gameObject, arrow.gameObject, false);
		arrow.setPivot(new Vector2(.5f, .5f));
		arrow.setAlignment(AlignmentStd.MiddleRight);
		arrow.setRectTransform(new Vector2(-15, 0), new Vector2(20, 20));
		arrow.sprite = Globals.Scene.TryGetAsset<Sprite>(str_arrow).Asset();
		image = arrow;

		ScrollRectStd template = UIHelper.createScrollRect("Template");
		template.scrollSensitivity = 15;
		TransformUtils.AttachChild(gameObject, template.gameObject, false);
		template.setPivot(new Vector2(.5f, 1));
		template.setAlignment(AlignmentStd.BottomStretch);
		template.setRectTransform(new Vector2(0, +2), new Vector2(0, 150));
		// The template is left inactive so it is not drawn on its own; the Dropdown base builds
		// its option list from it when opened.
		template.gameObject.SetActive(false);
		template.horizontal = false;
		template.movementType = ScrollRect.MovementType.Clamped;
		template.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHideAndExpandViewport;

		ImageStd viewport = UIHelper.createImage("Viewport");
		template.addChild(viewport);
		viewport.setAlignment(AlignmentStd.StretchStretch);
		viewport.setRectTransformOffsets(new Vector2(0, 0), new Vector2(18, 0));
		// The Mask clips rows to the viewport's image, so items scrolled outside it are hidden.
		viewport.gameObject.AddComponent<Mask>();
		template.viewport = viewport.getRectTransform();
		template.verticalScrollbarSpacing = -3f;
		
		EmptyStd content = UIHelper.createEmpty("Content");
		viewport.addChild(content);
		content.setPivot(new Vector2(.5f, 1));
		content.setAlignment(AlignmentStd.TopStretch);
		content.setRectTransform(new Vector2(0, 0), new Vector2(0, 28));
		template.content = content.getRectTransform();
		
		// The single sample Toggle that the Dropdown base copies for each option; its
		// targetGraphic, graphic and child label set below decide what each copy highlights,
		// checks and shows.
		ToggleStd item = UIHelper.createToggle("Item");
		content.addChild(item);
		item.setPivot(new Vector2(.5f, .5f));
		item.setAlignment(AlignmentStd.MiddleStretch);
		item.setRectTransform(new Vector2(0,0), new Vector2(0, 20));
		
		ImageStd item_background = UIHelper.createImage("Item Background");
		item.addChild(item_background);
		item_background.setPivot(new Vector2(.5f, .5f));
		item_background.setAlignment(AlignmentStd.StretchStretch);
		item_background.setRectTransformOffsets(new Vector2(0,0), new Vector2(0,0));
		item.targetGraphic = item_background;
		item.isOn = true;
		
		ImageStd checkmark = UIHelper.createImage("Item Checkmark");
		item.addChild(checkmark);
		checkmark.setPivot(new Vector2(.5f, .5f));
		checkmark.setAlignment(AlignmentStd.MiddleLeft);
		checkmark.setRectTransform(new Vector2(10, 0), new Vector2(20, 20));
		checkmark.sprite = Globals.Scene.TryGetAsset<Sprite>(str_check).Asset();
		item.graphic = checkmark;
		
		TextStd item_label = UIHelper.createText("Item Label");
		item_label.color = new Color(0.25f, 0.25f, 0.25f, 1);
		item_label.font = FontSettings.LoadFont(Str.create("Arial"));
		// Placeholder only; each option's copy gets its own text through itemText.
		item_label.text = "Option A";
		item.addChild(item_label);
		item_label.setPivot(new Vector2(.5f, .5f));
		item_label.setAlignment(AlignmentStd.StretchStretch);
		item_label.setRectTransformOffsets(new Vector2(20, 1), new Vector2(10, 2));

		ScrollbarStd scrollbar = UIHelper.createScrollbar("Scrollbar");
		template.addChild(scrollbar);
		scrollbar.setPivot(new Vector2(1, 1));
		scrollbar.setAlignment(AlignmentStd.StretchRight);
		scrollbar.setRectTransform(new Vector2(0, 0), new Vector2(20, 0));
		// Starts inactive; the template's AutoHideAndExpandViewport setting decides when it is
		// shown.
		scrollbar.gameObject.SetActive(false);
		template.verticalScrollbar = scrollbar;
		
		// Assigned only after the whole hierarchy under the template is built.
		this.template = template.getRectTransform();
		
		// itemText must be the Text inside the template item, or option names would not appear in
		// the list.
		itemText =item_label;
	}

	public void setCaptionText(string captionText) {
		label.text = captionText;
	}

	#region IControlStd implementation
	/// <summary>
	/// GetComponent runs only on the first call; later calls return the cached RectTransform.
	/// </summary>
	public RectTransform getRectTransform() {
		if (myRectTransform == null) {
			myRectTransform = GetComponent<RectTransform>();
		}
		return myRectTransform;
	}

	public void setRectTransform(Vector2 position, Vector2 size) {
		UIHelper.setRectTransform(getRectTransform(), position, size);
	}

	public void setRectTransformOffsets(Vector2 offsetMin, Vector2 offsetMax) {
		UIHelper.setRectTransformOffsets(getRectTransform(), offsetMin, offsetMax);
	}

	public void setAlignment(AlignmentStd alignment) {
		UIHelper.setAlignment(getRectTransform(), alignment);
	}

	public void setPivot(Vector2 pivot) {
		UIHelper.setPivot(getRectTransform(), pivot);
	}

	public void addChild(IControlStd control) {
		TransformUtils.AttachChild(gameObject, control.getGameObject(), false);
	}

	public GameObject getGameObject() {
		return gameObject;
	}
	#endregion
}}
