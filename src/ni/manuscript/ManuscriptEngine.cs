/*
 * A static registry and scheduler for manuscripts. addScript puts autorun scripts in the run list
 * and other scripts in a sub-script list, indexing both by name. update steps each enabled script
 * in the run list once per frame and drops finished ones after calling their completion listeners.
 * Scripts loaded from the engine library file form a separate named set. getScript returns clones,
 * preferring registered scripts over library ones.
 */
using ni.manuscript;
using ni.manuscript.expressions.functions;
using ni.serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.utils.str;
using App.Collections;
using AppGlobals;

namespace ni.manuscript {
	public static class ManuscriptEngine {
		/// <summary>
		/// A clone is returned so the caller gets its own cursor. The result is null when neither
		/// map holds the name.
		/// </summary>
		public static Manuscript getScript(string name) {
			Manuscript manuscript;
			myScriptsByName.TryGetValue(name, out manuscript);

			if (manuscript != null) {
				return manuscript.clone();
			}

			myEngineScriptsByName.TryGetValue(name, out manuscript);
			return manuscript == null ? manuscript : manuscript.clone();
		}

		/// <summary>
		/// The disabled set ignores repeated adds and removals of the same type.
		/// </summary>
		public static void enableScriptsForType(string type, bool enable) {
			if (enable) {
				myDisabledScriptTypes.Remove(type);
			} else {
				myDisabledScriptTypes.Add(type);
			}
		}

		public static bool isEnabledScriptsForType(string type) {
			return !myDisabledScriptTypes.Contains(type);
		}

		/// <summary>
		/// A script with a name already in use replaces the name entry, but the earlier script
		/// stays in its list.
		/// </summary>
		public static Manuscript addScript(Manuscript script) {
			if (script.isAutorun()) {
				myScripts.Add(script);
			} else {
				mySubScripts.Add(script);
			}

			if (myScriptsByName.ContainsKey(script.getName())) {
				myScriptsByName[script.getName()] = script;
			} else {
				myScriptsByName.Add(script.getName(), script);
			}

			return script;
		}

		public static int getCount() {
			return myScripts.Count;
		}

		public static void allowExecution(bool isAllowed) {
			myExecutionAllowed = isAllowed;
		}


		/// <summary>
		/// Engine library scripts are not cleared.
		/// </summary>
		public static void removeAll() {
			myScripts.Clear();
			mySubScripts.Clear();
			myScriptsByName.Clear();
		}

		/// <summary>
		/// Affects only scripts currently in the run list. Scripts added later get no listener.
		/// </summary>
		public static void addCompletedDelegateForScriptsByType(string type, VoidCallback completed) {
			for (int i = myScripts.Count - 1; i >= 0; i--) {
				Manuscript s = myScripts[i];
				if (s.getType() == type) {
					s.addCompletedListener(completed);
				}
			}
		}

		public static void update() {
			if (!myExecutionAllowed || Globals.IsPaused()) {
				return;
			}

			// The loop runs backwards so that RemoveAt does not skip the next script. Scripts of a
			// disabled type are neither stepped nor removed.
			for (int i = myScripts.Count - 1; i >= 0; i--) {
				Manuscript s = myScripts[i];
				if (myDisabledScriptTypes.Contains(s.getType())) continue;

				if (s.isMarkedToRemove()) {
					s.completed();
					myScripts.RemoveAt(i);
					myScriptsByName.Remove(s.getName());
				} else {
					try {
						s.execute(Time.deltaTime);
					} catch (Exception ex) {
						// The exception is only recorded. The script stays in the list and runs
						// again on the next frame.
						Globals.Errors.registerException(ex, string.Empty);
					}
				}
			}
		}

		public static Manuscript loadScript(JsonSerializer serializer) {
			string name = serializer.getString("name", string.Empty);
			Manuscript manuscript = new Manuscript(name);
			manuscript.unSerialize(serializer);
			addScript(manuscript);
			return manuscript;
		}

		/// <summary>
		/// If the library file cannot be read, nothing is loaded. Otherwise each entry of its
		/// "scenarios" array becomes an engine script.
		/// </summary>
		public static void loadEngineScripts() {
			JsonSerializer serializer = JsonSerializer.createFromTextFile(strLibPath, false);

			if (serializer == null) {
				return;
			}

			JsonSerializer.Array arrayScripts = serializer.getArray("scenarios");
			if (arrayScripts != null) {
				for (int s = 0; s < arrayScripts.size(); ++s) {
					JsonSerializer js = arrayScripts.getItem(s);
					string name = js.getString("name", string.Empty);
					Manuscript manuscript = new Manuscript(name);
					manuscript.unSerialize(js);
					addEngineScript(manuscript);
				}
			}
		}

		/// <summary>
		/// A duplicate name replaces the map entry, while both scripts remain in the list.
		/// </summary>
		public static void addEngineScript(Manuscript script) {
			myEngineScripts.Add(script);

			if (myEngineScriptsByName.ContainsKey(script.getName())) {
				myEngineScriptsByName[script.getName()] = script;
			} else {
				myEngineScriptsByName.Add(script.getName(), script);
			}
		}

		private static readonly Str strLibPath = Str.create("Config/manuscriptEngineLibrary");

		private static List<Manuscript> myScripts = new List<Manuscript>();
		private static Dictionary<string, Manuscript> myScriptsByName = new Dictionary<string, Manuscript>();
		private static List<Manuscript> mySubScripts = new List<Manuscript>();
		private static Dictionary<string, Manuscript> myEngineScriptsByName = new Dictionary<string, Manuscript>();
		private static List<Manuscript> myEngineScripts = new List<Manuscript>();
		private static bool myExecutionAllowed = true;
		private static HashSet<string> myDisabledScriptTypes = new HashSet<string>();
	}
}
