/*
 * Shows a sprite that swaps between a normal and a hovered image as its hover collider is entered
 * and left. setSprites loads both images by appending _0 and _1 to a base path, adds a
 * SpriteRenderer and a BoxCollider sized to the normal image, and registers that collider for
 * hover events. The base path is serialized, and loading it again repeats setSprites. In the
 * editor, Skin selects a base name and applySkin loads it.
 */
using UnityEngine;
using ni.utils.str;
using ni.serialization;
using ni.utils.material;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;

namespace ni.game.based.ui
{
    [ExecuteInEditMode]
    public class HoverableSpriteObject : SpriteObject
    {
        public delegate void onButtonPressed(NIButton self);

        private bool myIsHovered = false;
        [SerializeField]
        private Sprite[] mySprites = new Sprite[2];
        private string mySpritesPath = string.Empty;
        public EnumDropDownList Skin = new EnumDropDownList("HoverableSpriteObjectSkinEnum");

        public HoverableSpriteObject()
            : base() { }

        protected override void onCreated()
        {
            registerForUpdates();
        }


        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("spritesPath", mySpritesPath);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // Sprites load before the base class reads its data, and only when a path was saved.
            mySpritesPath = serializer.getString("spritesPath", string.Empty);
            if (!string.IsNullOrEmpty(mySpritesPath))
            {
                setSprites(mySpritesPath);
            }
            base._unSerializeImpl(serializer, false);
            if (callOnCreate)
            {
                onCreated();
            }
        }

        public bool isHovered()
        {
            return myIsHovered;
        }

        /// <summary>
        /// The hover state resets to not hovered. The collider takes the normal image's bounds, so
        /// the hovered image shares that hit area.
        /// </summary>
        public void setSprites(string pathTo2StateImage)
        {
            mySpritesPath = pathTo2StateImage;
            myPath = Str.create(pathTo2StateImage + "_0");
            for (int i = 0; i < mySprites.Length; ++i)
            {
                CachedAsset<Sprite> retVal = Globals.Scene.TryGetAsset<Sprite>(Str.create(pathTo2StateImage + "_" + i));
                mySprites[i] = retVal.Asset();
            }
            TransformUtils.GetOrAddComponent<SpriteRenderer>(this);
            setCollider(TransformUtils.GetOrAddComponent<BoxCollider>(this));
            myIsHovered = false;
            setSprite(mySprites[0]);
            setColliderSize(mySprites[0].bounds.size.x, mySprites[0].bounds.size.y);
            registerHoverCollider(getCollider());
        }

        /// <summary>
        /// Returns the names of the png files on disk, without extensions, or an empty array when
        /// the folder is missing.
        /// </summary>
        public static string[] getSkinNames()
        {
            string dir = AssetPaths.GetTexturesPath() + "/ui/hoverable_sprites/";
            if (System.IO.Directory.Exists(dir))
            {
                string[] skins = System.IO.Directory.GetFiles(dir, "*.png");
                for (int i = 0; i < skins.Length; i++)
                {
                    skins[i] = System.IO.Path.GetFileNameWithoutExtension(skins[i]);
                }
                return skins;
            }
            return new string[0];
        }


        //---Events
        protected override void onHoverEnter()
        {
            myIsHovered = true;
            setSprite(mySprites[1]);
        }

        protected override void onHoverLeave()
        {
            myIsHovered = false;
            setSprite(mySprites[0]);
        }

        [EditorButton]
        public void applySkin()
        {
            // Skin.Value becomes the last part of the base path; setSprites adds the _0 and _1
            // suffixes.
            setSprites("Textures/ui/hoverable_sprites/" + Skin.Value);
        }

    }
}
