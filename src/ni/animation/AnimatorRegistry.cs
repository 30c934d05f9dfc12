/*
 * Keeps the process-wide catalogue of animator definitions: the JSON for each object name, the
 * category lists built from it, and side tables of per-sequence frame rates, category overrides
 * and suppression flags that are read from and written to a registry config file. Loading reads
 * the locale and common animator indexes, follows each listed atlas file, registers objects, links
 * overrides to their base definitions, builds the category lists and then attaches name-split part
 * entries. loadRegistry must run before loadObjectsData for overrides and suppression to take
 * effect. Animators are built from the stored JSON on demand.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using EditorFactories;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.animation
{
	public static class AnimatorRegistry
	{
		public delegate void MeshAnimatorPatchDelegate(Str objectName, ni.animation.mesh.MeshAnimator meshAnimator);

		/// <summary>
		/// Maps each name to its animator JSON; filled by the loaders and registerNewObject, and
		/// read by every createFromResource call.
		/// </summary>
		private static readonly Dictionary<Str, JsonSerializer> myObjects = new Dictionary<Str, JsonSerializer>();
		/// <summary>
		/// Names registered during the current index pass; cleared at the start of each pass, so a
		/// repeat within one index replaces the earlier entry, while a name from an earlier pass is
		/// kept.
		/// </summary>
		private static readonly HashSet<Str> myDuplicateCheckMap = new HashSet<Str>();
		/// <summary>
		/// Maps each category to its object names; built by _sys_loadObjectsData and setCategory.
		/// </summary>
		private static readonly HashMap<string, List<Str>> myCategoriesMap = new HashMap<string, List<Str>>();

		private static readonly Str strStubAnimatorName = Str.create("TechnicalStub");
		/// <summary>
		/// Keyed by "animator/sequence", e.g. "Hero/run".
		/// </summary>
		private static readonly Dictionary<string, int> FPS_REGISTRY = new Dictionary<string, int>();
		private static readonly Dictionary<string, string> CATEGORY_REGISTRY = new Dictionary<string, string>();
		private static readonly Dictionary<string, bool> CATEGORIES = new Dictionary<string, bool>();
		private static readonly Str strConfigMeshAnimatorRegistry = Str.create("Config/meshAnimatorRegistry");
		private static readonly Str strAnimationMeshAnimator = Str.create("Animation/meshAnimator");
		private static readonly Str strEngineAnimationMeshAnimator = Str.create("Animation/engineMeshAnimator");

		public const int DefaultFPS = 30;

		public static List<Str> getTypesForCategory(string category)
		{
			return myCategoriesMap.GetValue(category);
		}

		/// <summary>
		/// The override table is checked first and the JSON's "category" key second; an empty
		/// override counts as none, and an unknown name yields an empty string.
		/// </summary>
		public static string getCategory(Str objectName)
		{
			string category = getObjectCategoryFromRegistry(objectName);
			if (category == string.Empty)
			{
				JsonSerializer json = getJson(objectName);
				if (json != null)
				{
					category = json.getString("category", string.Empty);
				}
			}

			return category;
		}

		public static List<string> getCategories()
		{
			List<string> categories = new List<string>();
			foreach (HashMap<string, List<Str>>.HashEntry entry in myCategoriesMap)
			{
				categories.Add(entry.Key);
			}

			categories.Sort(StringComparer.Ordinal);
			return categories;
		}

		public static List<string> getNotEmptyCategories()
		{
			List<string> categories = new List<string>();
			foreach (HashMap<string, List<Str>>.HashEntry entry in myCategoriesMap)
			{
				if (entry.Value != null && entry.Value.Count > 0)
				{
					categories.Add(entry.Key);
				}
			}

			categories.Sort(StringComparer.Ordinal);
			return categories;
		}

		public static MeshAnimator createFromJson(JsonSerializer json, bool gameplayTime, Str name = null)
		{
			return _createFromJson(json, gameplayTime, name);
		}

		/// <summary>
		/// Picks the animator class from the JSON "format" (default "meshAnimator"), names the
		/// animator and deserializes it. An unknown format throws ModuleConfigException to the
		/// caller, but any exception inside _unSerialize is caught and an error animator is
		/// returned in place of the partly built one.
		/// </summary>
		private static MeshAnimator _createFromJson(JsonSerializer json, bool gameplayTime, Str name = null,
			Str specificSequence = null)
		{
			MeshAnimator ret;
			String format = json.getString("format", "meshAnimator");
			if (format == "meshAnimator")
			{
				ret = BaseObject.createObject<ni.animation.mesh.MeshAnimatorImpl>(null, true);
			}
			else if (format == "splineAnimator")
			{
				ret = BaseObject.createObject<ni.animation.mesh.SplineAnimator>(null, true);
			}
			else
			{
				throw new ModuleConfigException("Illegal animator format: " + format);
			}

			ret.myGameplayTime = gameplayTime;

			// An explicit name wins over the JSON's own "name", so an object registered under
			// another key takes that key as its name.
			if (!Str.isNullOrEmpty(name))
			{
				ret.setName(name);
			}
			else
			{
				ret.setName(json.getStr("name"));
			}

			try
			{
				ret._unSerialize(json, specificSequence);
			}
			catch (Exception)
			{
				return MeshAnimatorImpl.createErrorAnimator();
			}

			return ret;
		}

		public static JsonSerializer getJson(Str objectName)
		{
			JsonSerializer ret;
			myObjects.TryGetValue(objectName, out ret);
			return ret;
		}

		/// <summary>
		/// A linear scan that returns the first sequence whose name matches, or null when none
		/// does.
		/// </summary>
		public static JsonSerializer getSequenceSerializer(JsonSerializer serializer, Str sequenceName)
		{
			JsonSerializer.Array sequences = serializer.getArray("sequences");

			for (int i = 0; i < sequences.size(); ++i)
			{
				JsonSerializer sequenceJson = sequences.getItem(i);
				Str name = sequenceJson.getStr("name");
				if (sequenceName == name)
				{
					return sequenceJson;
				}
			}

			return null;
		}

		/// <summary>
		/// The pivot is read with getFloatRounded2 and the other values with getFloat; every
		/// missing key falls back to 0.
		/// </summary>
		public static Frame readFrame(JsonSerializer.Array framesData, int frameIndex)
		{
			JsonSerializer frameJson = framesData.getItem(frameIndex);
			Frame frame = new Frame();

			frame.myPivot = new Vector2(frameJson.getFloatRounded2("px", 0.0f), frameJson.getFloatRounded2("py", 0.0f));
			frame.mySize = new Vector2(frameJson.getFloat("w", 0.0f), frameJson.getFloat("h", 0.0f));
			frame.myUV = new Vector2(frameJson.getFloat("u", 0.0f), frameJson.getFloat("v", 0.0f));
			frame.myUVSize = new Vector2(frameJson.getFloat("cu", 0.0f), frameJson.getFloat("cv", 0.0f));
			frame.myRotated = frameJson.getInt("r", 0) == 1;

			prepareFrameData(frame);

			return frame;
		}

		/// <summary>
		/// Builds the quad using the pivot as an offset in the same units as the size, not as a
		/// fraction. Example: w=2, h=4, px=1, py=2 gives corners (-1,-2), (-1,2), (1,2), (1,-2),
		/// which are bottom-left, top-left, top-right and bottom-right.
		/// </summary>
		private static void prepareFrameData(Frame frame)
		{
			float w = frame.mySize.x;
			float h = frame.mySize.y;

			float w_2 = -frame.myPivot.x;
			float h_2 = -frame.myPivot.y;

			frame.vertices = new Vector3[4];
			frame.uv = new Vector2[4];

			frame.vertices[0] = new Vector3(w_2, h_2, 0.0f);
			frame.vertices[1] = new Vector3(w_2, h_2 + h, 0.0f);
			frame.vertices[2] = new Vector3(w_2 + w, h_2 + h, 0.0f);
			frame.vertices[3] = new Vector3(w_2 + w, h_2, 0.0f);

			// A rotated atlas region shifts the UV corners one step around the quad relative to
			// the unrotated case (vertex 0 gets x1,y2 instead of x1,y1), which turns the image a
			// quarter turn.
			if (frame.myRotated)
			{
				float frameUVy1 = frame.myUV.y;
				float frameUVy2 = frame.myUV.y + frame.myUVSize.y;
				float frameUVx1 = frame.myUV.x;
				float frameUVx2 = frame.myUV.x + frame.myUVSize.x;
				frame.uv[3] = new Vector2(frameUVx1, frameUVy1);
				frame.uv[0] = new Vector2(frameUVx1, frameUVy2);
				frame.uv[1] = new Vector2(frameUVx2, frameUVy2);
				frame.uv[2] = new Vector2(frameUVx2, frameUVy1);
			}
			else
			{
				float frameUVy1 = frame.myUV.y;
				float frameUVy2 = frame.myUV.y + frame.myUVSize.y;
				float frameUVx1 = frame.myUV.x;
				float frameUVx2 = frame.myUV.x + frame.myUVSize.x;
				frame.uv[0] = new Vector2(frameUVx1, frameUVy1);
				frame.uv[1] = new Vector2(frameUVx1, frameUVy2);
				frame.uv[2] = new Vector2(frameUVx2, frameUVy2);
				frame.uv[3] = new Vector2(frameUVx2, frameUVy1);
			}
		}

		/// <summary>
		/// A name missing from myObjects returns null when safe is set, and otherwise an error
		/// animator that carries the name; JSON that is found is built with objectName as the
		/// animator's name.
		/// </summary>
		public static MeshAnimator createFromResource(Str objectName, bool gameplayTime, bool safe = false)
		{
			JsonSerializer json;
			myObjects.TryGetValue(objectName, out json);

			if (json == null)
			{
				if (safe)
				{
					return null;
				}
				return MeshAnimatorImpl.createErrorAnimator(objectName);
			}

			MeshAnimator ret = createFromJson(json, gameplayTime, objectName);
			return ret;
		}

		public static void setFPSToRegistry(string animatorName, string sequenceName, int FPS = DefaultFPS)
		{
			String key = animatorName + "/" + sequenceName;
			if (FPS_REGISTRY.ContainsKey(key))
			{
				FPS_REGISTRY[key] = FPS;
			}
			else
			{
				FPS_REGISTRY.Add(animatorName + "/" + sequenceName, FPS);
			}
		}

		public static int getFPSFromRegistry(string animatorName, string sequenceName)
		{
			int ret;
			String key = animatorName + "/" + sequenceName;
			if (FPS_REGISTRY.TryGetValue(key, out ret))
			{
				return ret;
			}

			return -1;
		}

		public static void setObjectCategoryToRegistry(string animatorName, string category)
		{
			if (CATEGORY_REGISTRY.ContainsKey(animatorName))
			{
				CATEGORY_REGISTRY[animatorName] = category;
			}
			else
			{
				CATEGORY_REGISTRY.Add(animatorName, category);
			}
		}

		public static void removeObjectCategoryFromRegistry(string animatorName)
		{
			if (CATEGORY_REGISTRY.ContainsKey(animatorName))
			{
				CATEGORY_REGISTRY.Remove(animatorName);
			}
		}

		private static string getObjectCategoryFromRegistry(Str animatorName)
		{
			string ret;
			if (CATEGORY_REGISTRY.TryGetValue(animatorName.String, out ret))
			{
				return ret;
			}

			return string.Empty;
		}

		public static void clearRegistry()
		{
			FPS_REGISTRY.Clear();
			CATEGORY_REGISTRY.Clear();
			CATEGORIES.Clear();
		}

		/// <summary>
		/// Rebuilds the side tables in an order that matters: first the overrides, then a false
		/// flag for every category they mention, then the explicit "categories" list, which can set
		/// suppression or add categories that no override uses.
		/// </summary>
		public static void loadRegistry()
		{
			clearRegistry();

			JsonSerializer registryJson = JsonSerializer.createFromTextFile(strConfigMeshAnimatorRegistry, true);

			JsonSerializer.Array categoryRegistry = registryJson.getArray("categoryRegistry");
			for (int i = 0; i < categoryRegistry.size(); ++i)
			{
				string name = categoryRegistry.getItem(i).getString("name", string.Empty);
				string category = categoryRegistry.getItem(i).getString("category", string.Empty);

				// When a name is listed more than once, the first entry wins.
				if (!CATEGORY_REGISTRY.ContainsKey(name))
				{
					CATEGORY_REGISTRY.Add(name, category);
				}
			}


			foreach (KeyValuePair<string, string> pair in CATEGORY_REGISTRY)
			{
				string category = pair.Value;
				if (!CATEGORIES.ContainsKey(category))
				{
					CATEGORIES.Add(category, false);
				}
			}


			JsonSerializer.Array categories = registryJson.getArray("categories");
			for (int i = 0; i < categories.size(); ++i)
			{
				string name = categories.getItem(i).getString("name", string.Empty);
				bool suppress = categories.getItem(i).getBool("suppress", false);
				if (CATEGORIES.ContainsKey(name))
				{
					CATEGORIES[name] = suppress;
				}
				else
				{
					CATEGORIES.Add(name, suppress);
				}
			}

			JsonSerializer.Array FPSRegistry = registryJson.getArray("FPSRegistry");
			for (int i = 0; i < FPSRegistry.size(); ++i)
			{
				string key = FPSRegistry.getItem(i).getString("key", string.Empty);
				int fps = FPSRegistry.getItem(i).getInt("fps", 0);

				// Dictionary.Add throws on a repeated key, so each key may appear only once in the
				// file.
				FPS_REGISTRY.Add(key, fps);
			}
		}

		/// <summary>
		/// Writes suppress only when it is true and leaves out frame rates equal to DefaultFPS, so
		/// after a reload those sequences read as -1 from getFPSFromRegistry.
		/// </summary>
		public static void saveRegistry()
		{
			JsonSerializer registryJson = new JsonSerializer();

			JsonSerializer.Array categories = registryJson.addArray("categories");
			foreach (KeyValuePair<string, bool> pair in CATEGORIES)
			{
				string name = pair.Key;
				bool suppress = pair.Value;

				JsonSerializer item = categories.addItem();
				item.add("name", name);
				if (suppress)
				{
					item.add("suppress", suppress);
				}
			}

			JsonSerializer.Array categoryRegistry = registryJson.addArray("categoryRegistry");
			foreach (KeyValuePair<string, string> pair in CATEGORY_REGISTRY)
			{
				string name = pair.Key;
				string category = pair.Value;

				JsonSerializer item = categoryRegistry.addItem();
				item.add("name", name);
				item.add("category", category);
			}

			JsonSerializer.Array FPSRegistry = registryJson.addArray("FPSRegistry");
			foreach (KeyValuePair<string, int> pair in FPS_REGISTRY)
			{
				string key = pair.Key;
				int fps = pair.Value;

				if (fps != DefaultFPS)
				{
					JsonSerializer item = FPSRegistry.addItem();
					item.add("key", key);
					item.add("fps", fps);
				}
			}

			string txtFile = "Assets/Resources/Common/Config/meshAnimatorRegistry.txt";

			TextFileWriter json = new TextFileWriter(txtFile);
			json.write(registryJson.serialize());
		}

		/// <summary>
		/// Links itemJson to the definition it overrides by storing that JSON under "baseJson".
		/// Nothing happens if the item is already linked or no base is given. If the base already
		/// links to a definition that has the item's name, that deeper definition is used instead,
		/// so a second same-name override points at the original rather than at the first override.
		/// An item is never linked to itself.
		/// </summary>
		private static void processBaseJson(JsonSerializer itemJson, JsonSerializer jsonOfBase)
		{
			JsonSerializer baseJson = itemJson.getObject("baseJson");
			if (baseJson != null)
			{
				return;
			}

			Str itemName = itemJson.getStr("name");
			if (jsonOfBase == null)
			{
				return;
			}

			JsonSerializer baseOfBase = jsonOfBase.getObject("baseJson");
			if (baseOfBase != null)
			{
				Str baseOfBaseName = baseOfBase.getStr("name");
				if (baseOfBaseName == itemName)
				{
					jsonOfBase = baseOfBase;
				}
			}

			if (itemJson != jsonOfBase)
			{
				itemJson.addObject("baseJson", jsonOfBase);
			}
		}

		/// <summary>
		/// Adds the object to the list for its override category, or for the JSON's "category" when
		/// there is no override; a null from GetValue means the category has no list yet. A name is
		/// added once per category and is not removed from a category it was in before.
		/// </summary>
		private static void setCategory(Str objectName, JsonSerializer json)
		{
			string category;
			if (!CATEGORY_REGISTRY.TryGetValue(objectName.String, out category))
			{
				category = json.getString("category", string.Empty);
			}

			List<Str> animators = myCategoriesMap.GetValue(category);
			if (animators == null)
			{
				animators = new List<Str>();
				myCategoriesMap.SetValue(category, animators);
			}

			if (animators.IndexOf(objectName) == -1)
			{
				animators.Add(objectName);
			}
		}

		public static void setCategories()
		{
			foreach (KeyValuePair<Str, JsonSerializer> pair in myObjects)
			{
				Str objectName = pair.Key;
				JsonSerializer json = pair.Value;
				setCategory(objectName, json);
			}
		}

		/// <summary>
		/// Registers the entries of one atlas file. Spline "animations" are stamped with atlas,
		/// format and the category "splineAnimator". Each of the "objects" is stamped with atlas
		/// and format; one whose name splits into capitalised parts is queued for later attachment,
		/// and the others are registered with "category" copied from "t". Items that have a "base"
		/// are also queued for linking.
		/// </summary>
		private static void loadObjectsData(JsonSerializer json, string resPath, List<JsonSerializer> objectsParts,
			List<string> nameParts, List<JsonSerializer> objectsPostProcess)
		{
			JsonSerializer.Array splineAnimations = json.getArray("animations");
			if (splineAnimations != null)
			{
				for (int i = 0; i < splineAnimations.size(); ++i)
				{
					JsonSerializer splineAnimation = splineAnimations.getItem(i);
					Str name = splineAnimation.getStr("name");
					splineAnimation.add("atlas", resPath);
					splineAnimation.add("format", json.getString("format", string.Empty));
					splineAnimation.add("category", "splineAnimator");
					if (myObjects.ContainsKey(name))
					{
						continue;
					}

					myObjects.Add(name, splineAnimation);
					myDuplicateCheckMap.Add(name);
				}
			}

			JsonSerializer.Array objects = json.getArray("objects");
			if (objects != null)
			{
				for (int i = 0; i < objects.size(); ++i)
				{
					JsonSerializer item = objects.getItem(i);
					Str name = item.getStr("name");

					Str baseName = item.getStr("base");

					if (!Str.isNullOrEmpty(baseName))
					{
						objectsPostProcess.Add(item);
						// An item that names itself as its base overrides the definition already
						// registered: it is linked to that JSON now and the old entry is removed,
						// so the item takes its place below.
						if (name == baseName)
						{
							JsonSerializer jsonOfBase;
							myObjects.TryGetValue(baseName, out jsonOfBase);
							processBaseJson(item, jsonOfBase);
							myObjects.Remove(baseName);
							myDuplicateCheckMap.Remove(baseName);
						}
					}

					if (item.getBool("composite", false))
					{
						item.add("atlas", "Textures/utils/fullTransparent");
					}
					else
					{
						item.add("atlas", resPath);
					}

					item.add("format", json.getString("format", string.Empty));

					string[] parts = StringUtils.splitByCapitals(name.String);
					// A name that splits into just "Ico" or "Small" counts as having no parts and
					// is registered as an ordinary object.
					if ((parts.Length == 1) && ((parts[0] == "Ico") || (parts[0] == "Small")))
					{
						parts = new String[0];
					}

					if (parts.Length > 0)
					{
						for (int j = 0; j < parts.Length; ++j)
						{
							string part = parts[j];
							objectsParts.Add(item);
							nameParts.Add(part);
						}
					}
					else
					{
						// A repeat within the same index pass replaces the earlier item, and the
						// ContainsKey check below then skips adding it again. A name from an
						// earlier pass is not in this set and keeps its first definition.
						if (myDuplicateCheckMap.Contains(name))
						{
							myObjects[name] = item;
							item.add("category", item.getString("t", string.Empty));
						}

						if (myObjects.ContainsKey(name))
						{
							continue;
						}

						myDuplicateCheckMap.Add(name);
						myObjects.Add(name, item);
						item.add("category", item.getString("t", string.Empty));
					}
				}
			}
		}

		/// <summary>
		/// Walks the queue from the end and links each item whose base name is registered; an item
		/// whose base is missing stays unlinked, and processBaseJson leaves an already linked item
		/// unchanged.
		/// </summary>
		public static void postProcessObjectsData(List<JsonSerializer> objectsPostProcess)
		{
			while (true)
			{
				int count = objectsPostProcess.Count;
				for (int i = objectsPostProcess.Count - 1; i >= 0; --i)
				{
					JsonSerializer item = objectsPostProcess[i];
					JsonSerializer jsonOfBase;
					Str baseName = item.getStr("base");
					myObjects.TryGetValue(baseName, out jsonOfBase);
					if (jsonOfBase != null)
					{
						processBaseJson(item, jsonOfBase);
					}
				}

				if (count == objectsPostProcess.Count)
				{
					break;
				}

				if (objectsPostProcess.Count == 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Engine-only mode reads just the fixed engine index; otherwise the game index is read and
		/// then the engine index, both for the given locale.
		/// </summary>
		private static void loadObjectsData(Str locale, List<JsonSerializer> objectsParts, List<string> nameParts,
			List<JsonSerializer> objectsPostProcess, bool engineOnly)
		{
			if (engineOnly)
			{
				_sys_loadEngineObjectsData(Str.create("Assets/Engine/Resources/Common/Animation/engineMeshAnimator.txt"),
					objectsParts,
					nameParts, objectsPostProcess);
				return;
			}

			_loadObjectsData(strAnimationMeshAnimator, locale, objectsParts, nameParts, objectsPostProcess);
			_loadObjectsData(strEngineAnimationMeshAnimator, locale, objectsParts, nameParts, objectsPostProcess);
		}
		public static void _sys_loadEngineObjectsData(Str meshAnimatorTxt, List<JsonSerializer> objectsParts,
			List<string> nameParts, List<JsonSerializer> objectsPostProcess)
		{
			myDuplicateCheckMap.Clear();

			JsonSerializer json = JsonSerializer.create(meshAnimatorTxt.String, false);
			if (json != null)
			{
				JsonSerializer.Array atlases = json.getArray("atlases");
				for (int i = 0; i < atlases.size(); ++i)
				{
					string resPath = atlases.getItem(i).getString("path", string.Empty);
					// The atlas file path is the atlas path plus "MA.txt"; an atlas whose file
					// does not load is skipped.
					JsonSerializer atlasJson = JsonSerializer.create("Assets/Engine/Resources/Common/" + resPath + "MA.txt", false);
					if (atlasJson == null)
					{
						continue;
					}
					loadObjectsData(atlasJson, resPath, objectsParts, nameParts, objectsPostProcess);
				}
			}
		}

		private static void _loadObjectsData(Str meshAnimatorTxt, Str locale, List<JsonSerializer> objectsParts,
			List<string> nameParts, List<JsonSerializer> objectsPostProcess)
		{
			myDuplicateCheckMap.Clear();

			JsonSerializer json = JsonSerializer.createFromTextFile(locale, meshAnimatorTxt, false);
			if (json != null)
			{
				JsonSerializer.Array atlases = json.getArray("atlases");
				for (int i = 0; i < atlases.size(); ++i)
				{
					string resPath = atlases.getItem(i).getString("path", string.Empty);
					JsonSerializer atlasJson = JsonSerializer.createFromTextFile(locale, Str.create(resPath + "MA"),
						false);
					if (atlasJson == null)
					{
						continue;
					}
					loadObjectsData(atlasJson, resPath, objectsParts, nameParts, objectsPostProcess);
				}
			}
		}

		/// <summary>
		/// Registers or replaces an object at runtime under its JSON name or under registerAs.
		/// Unless importProcess is set, the replaced entry becomes the new object's base (or the
		/// old base, if the old entry was itself an override), and its atlas is copied across,
		/// matching the links the loader builds.
		/// </summary>
		public static void registerNewObject(JsonSerializer newObject, Str registerAs = null,
			bool importProcess = false)
		{
			Str name = newObject.getStr("name");
			if (registerAs != null)
			{
				name = registerAs;
			}

			JsonSerializer old;
			myObjects.TryGetValue(name, out old);
			if (old != null && !importProcess)
			{
				JsonSerializer baseJson = old.getObject("baseJson");
				if (baseJson == null)
				{
					baseJson = old;
					newObject.add("atlas", old.getString("atlas", string.Empty));
				}
				else
				{
					newObject.add("atlas", old.getString("atlas", string.Empty));
				}

				newObject.addObject("baseJson", baseJson);
			}

			myObjects[name] = newObject;
			setCategory(name, newObject);
		}

		public static void clearObjectsData()
		{
			myCategoriesMap.Clear();
			myObjects.Clear();
		}

		/// <summary>
		/// The step order matters: categories are pre-seeded, locale objects load before common
		/// ones so that the locale keeps name clashes, base links are resolved, categories are
		/// built from myObjects, and parts are attached last, so parts never appear in category
		/// lists.
		/// </summary>
		public static void _sys_loadObjectsData(bool engineOnly)
		{
			foreach (KeyValuePair<string, bool> pair in CATEGORIES)
			{
				if (!pair.Value)
				{
					// Unsuppressed categories get empty lists so they are listed even when they
					// hold no objects; a suppressed category can still gain a list later through
					// setCategory.
					myCategoriesMap.SetValue(pair.Key, new List<Str>());
				}
			}

			List<JsonSerializer> objectsParts = new List<JsonSerializer>();
			List<JsonSerializer> objectsPostProcess = new List<JsonSerializer>();
			List<string> nameParts = new List<string>();

			loadObjectsData(Globals.Platform.CurrentLocale().GetCacheKey(), objectsParts, nameParts, objectsPostProcess, engineOnly);
			loadObjectsData(Str.create("Common"), objectsParts, nameParts, objectsPostProcess, engineOnly);


			postProcessObjectsData(objectsPostProcess);

			setCategories();

			for (int i = 0; i < objectsParts.Count; ++i)
			{
				JsonSerializer json = objectsParts[i];

				string objectName = json.getString("name", string.Empty);
				// The base name is the prefix before the first capital found by
				// indexOfCapitalLetter; the part JSON is stored on that base under the matching
				// name part, and is dropped if no base is registered.
				int capitalIndex = StringUtils.indexOfCapitalLetter(objectName, 0);
				Str baseName = Str.create(objectName.Substring(0, capitalIndex));

				JsonSerializer @base;
				myObjects.TryGetValue(baseName, out @base);
				if (@base != null)
				{
					@base.addObject(nameParts[i], json);
				}
			}
		}

		public static void loadObjectsData()
		{
			clearObjectsData();
			_sys_loadObjectsData(false);
		}


		public static bool isTechPartType(PartTypeEnum partType)
		{
			switch (partType)
			{
				case PartTypeEnum.hotzone:
				case PartTypeEnum.bounds:
					return true;
			}

			return false;
		}
	}
}
