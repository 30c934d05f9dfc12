/*
 * Draws a sprite-based progress bar: setSprites loads a background from the path with "_0", a bar
 * texture with "_bar" for the child Multiline "bar", and an overlay with "_1" for the child
 * "upperLayer". getMyBar finds the bar lazily and caches its UV range and full width. Every frame,
 * onUpdateEvent turns the clamped value into a width and a UV edge for the bar's fourth part,
 * applying changes only when the width differs.
 */
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using System.IO;
using UnityEngine;

using ni.utils.str;
using ni.serialization;
using ni.ui;

namespace ni.game.based.ui
{
/**
 * Progressbar class
 */
[ExecuteInEditMode]  
public class NIProgressbar : SpriteObject { 
	/**
	 * Default constructor
	 * Just call a super class, nothing else this method do
	 */
	public NIProgressbar()
	 : base()
	{
	}

	protected override void onCreated()
	{
		base.onCreated();

		registerForUpdates();
	}
	
	public Multiline getMyBar()
	{
		// The UV bounds and width are read once, from the bar at its first lookup, and later
		// frames scale from them.
		if (myBar == null)
		{
			myBar = getChildByName<Multiline>("bar");
			if (myBar != null)
			{
				myBarMinUVX = myBar.myUVX[1];
				myBarMaxUVX = myBar.myUVX[3];
				
				myBarWidth = myBar.getWindowWidth();
			}
		}
		return myBar;
	}
	
	public float getValue()
	{
		return myCurrentValue;
	}
	
	public void setValue(float value)
	{
		// Clamps to the current range; changing the minimum or maximum later does not re-clamp the
		// stored value.
		if (value < myMinValue) {
			myCurrentValue = myMinValue;
		}
		else if (value > myMaxValue) {
			myCurrentValue = myMaxValue;
		}
		else {
			myCurrentValue = value;
		}
	}
	
	public void setMinValue(float value)
	{
		myMinValue = value;
	}
	
	public float getMaxValue()
	{
		return myMaxValue;
	}
	
	public void setMaxValue(float value)
	{
		myMaxValue = value;
	}
	
	public override void serialize(JsonSerializer serializer)
	{
		base.serialize(serializer);

		serializer.add("spritesPath", mySpritesPath);
	}
	
	protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
	{
		// The path is read before the base restores the object, and setSprites runs before
		// onCreated.
		mySpritesPath = serializer.getString("spritesPath", string.Empty);
		
		base._unSerializeImpl(serializer, false);

		setSprites(mySpritesPath);

		if (callOnCreate) {
			onCreated();
		}
	}

	/**
	 * Set background progressbar sprite
	 * Load Upper layer with overlay
	 */
	public void setSprites(string pathToImage)
	{
		// Store file name to serialize
		mySpritesPath = pathToImage;

		// Load Texture
		CachedAsset<Sprite> sprite = Globals.Scene.TryGetAsset<Sprite>(Str.create(pathToImage+"_0"));

		SpriteRenderer spriteRenderer = TransformUtils.GetOrAddComponent<SpriteRenderer>(this);

		// Set collider size
		setCollider(TransformUtils.GetOrAddComponent<BoxCollider>(this));

		setSprite(sprite.Asset());

		setColliderSize(sprite.Asset().bounds.size.x, sprite.Asset().bounds.size.y);

		// Set bar texture
		if (getMyBar() != null) {
			getMyBar().setTexture(Str.create(pathToImage+"_bar"));
		}

		// Set Overlay texture
		myUpperLayer = getChildByName<SpriteObject>("upperLayer");
		if (myUpperLayer != null) {
			myUpperLayer.myPath = Str.create(pathToImage+"_1");

			// Load Texture
			sprite = Globals.Scene.TryGetAsset<Sprite>(Str.create(pathToImage+"_1"));
			
			myUpperLayer.setSprite(sprite.Asset());
		}
	}
	
	public static string[] getSkinNames()
	{
		// Returns the file names, without extension, of the PNG textures in the progressbar
		// folder.
		string[] skinPaths = Directory.GetFiles(AssetPaths.GetTexturesPath() + "/ui/progressbars/" , "*.png"); // Getting Control textures
		
		for (int i = 0; i < skinPaths.Length; i++) {
			skinPaths[i] = Path.GetFileNameWithoutExtension( skinPaths[i]);
		}
		
		return skinPaths;
	}

	[EditorButton]
	public void applySkin()
	{
		setSprites("Textures/ui/progressbars/"+Skin.Value);
	}

	public EnumDropDownList Skin = new EnumDropDownList("ProgressbarSkinEnum");
	
	/**
	 * Override standard onUpdate method
	 */
	protected override void onUpdateEvent()
	{
		if (getMyBar() != null)
		{
			// Example: UV bounds 0.1 and 0.9, value 25 in 0..100 give 0.8 * 0.25 = 0.2; the UV
			// edge moves to 0.7 and part 3 becomes 0.2 * myBarWidth wide.
			float widthX = (myBarMaxUVX-myBarMinUVX)*(myCurrentValue-myMinValue)/(myMaxValue-myMinValue);

			// Skipping equal widths avoids rebuilding the bar every frame when the value is
			// unchanged.
			if (getMyBar().getPartWidth(3) != widthX*myBarWidth) {
				getMyBar().myUVX[2] = myBarMaxUVX-widthX;
				
				getMyBar().setPartWidth(3, widthX*myBarWidth);
				
				getMyBar().applyModifications();
			}
		}
	}

	private float myMinValue = 0;
	private float myMaxValue = 100.0f;
	private float myCurrentValue = 0;
	private Multiline myBar;
	private string mySpritesPath = string.Empty;
	private SpriteObject myUpperLayer;
	
	private float myBarMinUVX;
	private float myBarMaxUVX;
	private float myBarWidth;
}
}
