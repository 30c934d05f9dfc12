/*
 * Builds a complete scroll view in code: a faint background image, a masked viewport, a content
 * holder, and horizontal and vertical scrollbars, all wired into the ScrollRect base by _init.
 * Callers place children with addContent, which parents them under the content holder and then
 * makes the added control the ScrollRect's scrolled content. Unlike the other std controls,
 * addChild parents with Transform.SetParent directly.
 */
using AppGlobals;
using ni.utils.str;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std {
public class ScrollViewStd : ScrollRect, IControlStd {
	private static readonly Str str_background = Str.create("Textures/ui/std/Background");
	/// <summary>
	/// The "Content" holder made in _init; addContent keeps adding children here even after
	/// ScrollRect.content points elsewhere.
	/// </summary>
	private IControlStd myContent;
	
	private RectTransform myRectTransform;

	public void _init() {
		setPivot(new Vector2(0,1));
		ImageStd backgroundImage = gameObject.AddComponent<ImageStd>();
		backgroundImage.sprite = Globals.Scene.TryGetAsset<Sprite>(str_background).Asset();
		// White at 10% alpha lets the background sprite show only faintly.
		backgroundImage.color = new Color(1, 1, 1, 0.1f);
		
		EmptyStd viewPort = UIHelper.createEmpty("Viewport");
		Mask viewportMask = viewPort.gameObject.AddComponent<Mask>();
		// The mask clips content to the viewport without drawing the viewport's own image; the
		// Image added next supplies the shape the Mask needs.
		viewportMask.showMaskGraphic = false;
		viewportMask.enabled = true;
		Image viewportImage = viewPort.gameObject.AddComponent<Image>();

		addChild(viewPort);
		viewPort.setAlignment(AlignmentStd.StretchStretch);
		viewPort.setRectTransformOffsets(new Vector2(0, 0), new Vector2(-17, -17));

		viewportImage.sprite = backgroundImage.sprite;
		viewport = viewPort.getRectTransform();

		myContent = UIHelper.createEmpty("Content");
		myContent.setPivot(new Vector2(.5f, 1));
		myContent.setAlignment(AlignmentStd.TopStretch);
		myContent.setRectTransform(new Vector2(0, 100), new Vector2(0, 300));
		viewPort.addChild(myContent);
		
		content = myContent.getRectTransform();
		movementType = ScrollRect.MovementType.Elastic;
		scrollSensitivity = 15;
		
		ScrollbarStd horizontalScrollbar = UIHelper.createScrollbar("Scrollbar Horizontal");
		// ScrollbarStd._init sets BottomToTop, so the horizontal bar has to be switched to
		// LeftToRight here.
		horizontalScrollbar.SetDirection(Scrollbar.Direction.LeftToRight, includeRectLayouts: true);
		horizontalScrollbar.setPivot(Vector2.one);
		horizontalScrollbar.setAlignment(AlignmentStd.BottomStretch);
		horizontalScrollbar.setRectTransform(new Vector2(0, 20), new Vector2(0, 20));
		Navigation navigation = horizontalScrollbar.navigation;
		navigation.mode = Navigation.Mode.Automatic;
		horizontalScrollbar.navigation = navigation;

		this.horizontalScrollbar = horizontalScrollbar;
		// The bar hides when content fits and the viewport grows into its space; the -3 spacing is
		// the gap between bar and viewport.
		horizontalScrollbarVisibility = ScrollbarVisibility.AutoHideAndExpandViewport;
		horizontalScrollbarSpacing = -3;

		addChild(horizontalScrollbar);
		
		
		ScrollbarStd verticalScrollbar = UIHelper.createScrollbar("Scrollbar Vertical");
		verticalScrollbar.setPivot(Vector2.one);
		verticalScrollbar.setAlignment(AlignmentStd.StretchRight);
		verticalScrollbar.setRectTransform(new Vector2(0, 0), new Vector2(20, 0));
		navigation = verticalScrollbar.navigation;
		navigation.mode = Navigation.Mode.Automatic;
		verticalScrollbar.navigation = navigation;
		
		verticalScrollbar.SetDirection(Scrollbar.Direction.BottomToTop, includeRectLayouts: true);

		this.verticalScrollbar = verticalScrollbar;
		verticalScrollbarVisibility = ScrollbarVisibility.AutoHideAndExpandViewport;
		verticalScrollbarSpacing = -3;

		addChild(verticalScrollbar);
	}
	
	public void addContent(IControlStd content) {
		myContent.addChild(content);
		// Each call replaces content, so after several calls only the last added control is
		// scrolled.
		this.content = content.getRectTransform();
	}

	#region IControlStd implementation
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
		// worldPositionStays false keeps the child's local anchors and offsets as they were set.
		control.getGameObject().transform.SetParent(transform, false);
	}
	public GameObject getGameObject() {
		return gameObject;
	}
	#endregion
}}
