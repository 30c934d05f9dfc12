/*
 * A display object drawn by a SpriteRenderer that can be made hoverable. In that case a
 * BoxCollider sized to the sprite is registered as its hover target, and hovering swaps the
 * material tint to hover settings until the pointer leaves. The sprite path, the hover flag and
 * the collider state round-trip through serialize and _unSerializeImpl. The requested collider
 * enable state is kept in a field so it can be applied to a collider created later. Tinting
 * allocates a private material on first use, and that material is freed on destroy.
 */
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using ni.serialization;
using ni.utils.debug;
using ni.utils.material;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    public class SpriteObject : DisplayObject
    {
        private bool bAnimated;

        public Str myPath;

        private bool myIsHoverable;
        private bool myIsHover;

        private Collider myCollider;

        private bool myIsColliderEnabled;

        private bool myHasOwnMaterial;

        private SpriteRenderer myRenderer;

        /// <summary>
        /// Default hover tint: RGB offsets and a multiplier colour read from GameSettings, with a
        /// zero alpha offset.
        /// </summary>
        private MaterialSettings myHoverMaterialSettings = new MaterialSettings(
            new Vector4(GameSettings.HoverColorOffsetRed(), GameSettings.HoverColorOffsetGreen(),
                GameSettings.HoverColorOffsetBlue(), 0f),
            StringUtils.fromHex(GameSettings.HoverColorMultiplier())
        );

        protected SpriteObject()
        {
        }

        public void setHoverMaterialSettings(MaterialSettings hoverMaterialSettings)
        {
            myHoverMaterialSettings = hoverMaterialSettings;
        }

        public SpriteRenderer getRenderer()
        {
            if (myRenderer == null)
            {
                // Cached once found. If the renderer is not a SpriteRenderer, the cast yields
                // null, nothing is cached, and callers that need one add it.
                myRenderer = GetComponent<Renderer>() as SpriteRenderer;
            }

            return myRenderer;
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);

            // Written only when true. Loading defaults a missing key to false, so the loaded value
            // is the same either way.
            if (myIsHoverable)
            {
                serializer.add("isHoverable", myIsHoverable);
            }

            serializer.add("isColliderEnabled", isColliderEnabled());

            if (myPath != null)
            {
                serializer.add("file", myPath);
            }
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // Passes false so the base does not run onCreated early. It runs once below, after the
            // sprite and the hover flag are restored, because setHoverable there needs the sprite
            // size.
            base._unSerializeImpl(serializer, false);

            myIsHoverable = serializer.getBool("isHoverable", false);

            setColliderEnabled(serializer.getBool("isColliderEnabled", true));

            myPath = serializer.getStr("file");

            if (!Str.isNullOrEmpty(myPath))
            {
                setSprite(myPath);
            }

            if (callOnCreate)
            {
                onCreated();
            }
        }

        protected void setColliderEnabled(bool state)
        {
            // This field holds the requested state. When a collider exists, its own enabled flag
            // decides what isColliderEnabled reports and what serialize writes.
            myIsColliderEnabled = state;

            if (myCollider != null)
            {
                myCollider.enabled = state;
            }
        }

        protected bool isColliderEnabled()
        {
            bool res = myIsColliderEnabled;

            if (myCollider != null)
            {
                res = myCollider.enabled;
            }

            return res;
        }

        protected override void onCreated()
        {
            base.onCreated();

            setHoverable(myIsHoverable);
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            // The flag flips only once, on the first update after the base update.
            if (bAnimated) return;

            bAnimated = true;
        }

        protected override void onDestroyEvent()
        {
            if (myHasOwnMaterial)
            {
                MaterialUtils.freeMaterialComplexTint(getMaterial());
            }
        }

        public void removeSprite()
        {
            SpriteRenderer renderer = getRenderer();
            if (renderer == null)
            {
                renderer = addComponent<SpriteRenderer>();
            }

            renderer.sprite = null;
        }

        public void setSprite(Sprite sprite)
        {
            Guard.NullArgument(sprite, "Sprite parameter is null");

            SpriteRenderer renderer = getRenderer();
            if (renderer == null)
            {
                renderer = addComponent<SpriteRenderer>();
            }

            renderer.sprite = sprite;
        }

        public void setSprite(Str pathName, bool isCommon = false)
        {
            // The path is stored even when the asset is not found, so serialize still writes it.
            myPath = pathName;

            CachedAsset<Sprite> item;
            // isCommon selects GetOrLoadCommon, otherwise TryGetAsset is used. A null item or a
            // null asset leaves the current sprite unchanged.
            if (isCommon)
            {
                item = Globals.Scene.GetOrLoadCommon<Sprite>(pathName);
            }
            else
            {
                item = Globals.Scene.TryGetAsset<Sprite>(pathName);
            }

            if (item != null && item.Asset() != null)
            {
                setSprite(item.Asset());
            }
        }

        public Vector2 getSize()
        {
            return getRenderer().sprite.bounds.size;
        }

        public Vector2 getSizeInPixels()
        {
            Sprite sprite = getRenderer().sprite;
            // Divides the rect size by pixels per unit. For example, a 200x100 rect at 100 pixels
            // per unit gives (2, 1).
            return sprite.rect.size / sprite.pixelsPerUnit;
        }

        protected override void setMaterialSettings(MaterialSettings settings)
        {
            // The requested settings are saved as the current base settings before any hover
            // substitution, so onHoverLeave can restore them.
            myCurrentMaterialSettings.myColor = settings.myColor;
            myCurrentMaterialSettings.myColorOffset = settings.myColorOffset;

            if (myIsHover)
            {
                settings = myHoverMaterialSettings;
            }

            try
            {
                // The first tint call allocates a material named after this object. The flag tells
                // onDestroyEvent to free it.
                if (!myHasOwnMaterial)
                {
                    Material mat = MaterialUtils.allocMaterialComplexTint("spriteObject: " + name);
                    setMaterial(mat);
                    myHasOwnMaterial = true;
                }

                getMaterial().SetVector("_CustomColorOffset", settings.myColorOffset);
                getMaterial().SetColor("_Color", settings.myColor);
            }
            catch (MissingReferenceException e)
            {
                throw e;
            }
        }

        public void setHoverable(bool isHoverable)
        {
            myIsHoverable = isHoverable;

            // A sprite must already be set, since the collider is sized from getSize. The object
            // registers for updates only when the collider ends up enabled.
            if (isHoverable)
            {
                myCollider = TransformUtils.GetOrAddComponent<BoxCollider>(this);

                setColliderSize(getSize().x, getSize().y);

                setColliderEnabled(myIsColliderEnabled);

                if (isColliderEnabled())
                {
                    registerForUpdates();
                }
            }
            else
            {
                // Only the reference is dropped, and null is then what gets registered as the
                // hover collider below.
                myCollider = null;
            }

            registerHoverCollider(myCollider);
        }

        public Collider getCollider()
        {
            return myCollider;
        }

        public void setCollider(Collider collider)
        {
            myCollider = collider;
            // Applies the stored enabled state to the new collider.
            setColliderEnabled(myIsColliderEnabled);
        }

        protected virtual void setColliderSize(float width, float height)
        {
            // Assumes a BoxCollider: for any other collider type the cast yields null. Subclasses
            // with another collider override these three methods.
            BoxCollider boxCollider = myCollider as BoxCollider;
            boxCollider.size = new Vector3(width, height, 0);
        }

        public virtual float getColliderWidth()
        {
            BoxCollider boxCollider = myCollider as BoxCollider;
            return boxCollider.size.x;
        }

        public virtual float getColliderHeight()
        {
            BoxCollider boxCollider = myCollider as BoxCollider;
            return boxCollider.size.y;
        }

        protected override void onHoverEnter()
        {
            // The flag is set first so setMaterialSettings picks the hover settings. Sprites that
            // are not hoverable keep their tint.
            myIsHover = true;

            if (myIsHoverable)
            {
                setMaterialSettings(myCurrentMaterialSettings);
            }
        }

        protected override void onHoverLeave()
        {
            myIsHover = false;

            if (myIsHoverable)
            {
                setMaterialSettings(myCurrentMaterialSettings);
            }
        }
    }
}
