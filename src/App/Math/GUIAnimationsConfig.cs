/*
 * Two small GUI lookup helpers built only from literals in this file. One hands out the cursor
 * idle animation frame names. The other turns an int into display text, using a table that is
 * built on first use.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace App.Math
{
	public static class CursorAnimations
	{
		/// <summary>
		/// A new list is built on every call, so a caller may change its copy without affecting
		/// others. The nine names run from cursor0_idle0 to cursor0_idle8 in numeric order.
		/// </summary>
		public static List<string> CursorFrames()
		{ 
			return new List<string>
			{
				"cursor0_idle0",
				"cursor0_idle1",
				"cursor0_idle2",
				"cursor0_idle3",
				"cursor0_idle4",
				"cursor0_idle5",
				"cursor0_idle6",
				"cursor0_idle7",
				"cursor0_idle8",
			};
		}
	}

	public static class IntegerStrings
	{
		/// <summary>
		/// This is filled by the first ToText call and kept for the life of the app. It maps 1
		/// through 100 to the same digits, so inside that range it yields the same text as
		/// num.ToString().
		/// </summary>
		private static Dictionary<int, string> miscNumbers;

		/// <summary>
		/// The result starts as num.ToString() and is replaced only when the chosen table holds
		/// num: development when isDevelopment is true, miscNumbers otherwise. Example: ToText(42)
		/// returns "42" from miscNumbers, while ToText(0), ToText(-3) or ToText(101) miss the table
		/// and return their ToString() text.
		/// </summary>
		public static string ToText (int num, bool isDevelopment = false)
		{
			if (miscNumbers == null) {
				miscNumbers = new Dictionary<int, string> ();
				miscNumbers.Add (1, "1");
				miscNumbers.Add (2, "2");
				miscNumbers.Add (3, "3");
				miscNumbers.Add (4, "4");
				miscNumbers.Add (5, "5");
				miscNumbers.Add (6, "6");
				miscNumbers.Add (7, "7");
				miscNumbers.Add (8, "8");
				miscNumbers.Add (9, "9");
				miscNumbers.Add (10, "10");

				miscNumbers.Add (11, "11");
				miscNumbers.Add (12, "12");
				miscNumbers.Add (13, "13");
				miscNumbers.Add (14, "14");
				miscNumbers.Add (15, "15");
				miscNumbers.Add (16, "16");
				miscNumbers.Add (17, "17");
				miscNumbers.Add (18, "18");
				miscNumbers.Add (19, "19");
				miscNumbers.Add (20, "20");
				
				miscNumbers.Add (21, "21");
				miscNumbers.Add (22, "22");
				miscNumbers.Add (23, "23");
				miscNumbers.Add (24, "24");
				miscNumbers.Add (25, "25");
				miscNumbers.Add (26, "26");
				miscNumbers.Add (27, "27");
				miscNumbers.Add (28, "28");
				miscNumbers.Add (29, "29");
				miscNumbers.Add (30, "30");
				
				miscNumbers.Add (31, "31");
				miscNumbers.Add (32, "32");
				miscNumbers.Add (33, "33");
				miscNumbers.Add (34, "34");
				miscNumbers.Add (35, "35");
				miscNumbers.Add (36, "36");
				miscNumbers.Add (37, "37");
				miscNumbers.Add (38, "38");
				miscNumbers.Add (39, "39");
				miscNumbers.Add (40, "40");
				
				miscNumbers.Add (41, "41");
				miscNumbers.Add (42, "42");
				miscNumbers.Add (43, "43");
				miscNumbers.Add (44, "44");
				miscNumbers.Add (45, "45");
				miscNumbers.Add (46, "46");
				miscNumbers.Add (47, "47");
				miscNumbers.Add (48, "48");
				miscNumbers.Add (49, "49");
				miscNumbers.Add (50, "50");
				
				miscNumbers.Add (51, "51");
				miscNumbers.Add (52, "52");
				miscNumbers.Add (53, "53");
				miscNumbers.Add (54, "54");
				miscNumbers.Add (55, "55");
				miscNumbers.Add (56, "56");
				miscNumbers.Add (57, "57");
				miscNumbers.Add (58, "58");
				miscNumbers.Add (59, "59");
				miscNumbers.Add (60, "60");
				
				miscNumbers.Add (61, "61");
				miscNumbers.Add (62, "62");
				miscNumbers.Add (63, "63");
				miscNumbers.Add (64, "64");
				miscNumbers.Add (65, "65");
				miscNumbers.Add (66, "66");
				miscNumbers.Add (67, "67");
				miscNumbers.Add (68, "68");
				miscNumbers.Add (69, "69");
				miscNumbers.Add (70, "70");
				
				miscNumbers.Add (71, "71");
				miscNumbers.Add (72, "72");
				miscNumbers.Add (73, "73");
				miscNumbers.Add (74, "74");
				miscNumbers.Add (75, "75");
				miscNumbers.Add (76, "76");
				miscNumbers.Add (77, "77");
				miscNumbers.Add (78, "78");
				miscNumbers.Add (79, "79");
				miscNumbers.Add (80, "80");
				
				miscNumbers.Add (81, "81");
				miscNumbers.Add (82, "82");
				miscNumbers.Add (83, "83");
				miscNumbers.Add (84, "84");
				miscNumbers.Add (85, "85");
				miscNumbers.Add (86, "86");
				miscNumbers.Add (87, "87");
				miscNumbers.Add (88, "88");
				miscNumbers.Add (89, "89");
				miscNumbers.Add (90, "90");
				
				miscNumbers.Add (91, "91");
				miscNumbers.Add (92, "92");
				miscNumbers.Add (93, "93");
				miscNumbers.Add (94, "94");
				miscNumbers.Add (95, "95");
				miscNumbers.Add (96, "96");
				miscNumbers.Add (97, "97");
				miscNumbers.Add (98, "98");
				miscNumbers.Add (99, "99");
				miscNumbers.Add (100, "100");
			}
			
			// This guards the ContainsKey call below against a null development dictionary.
			if (development == null)
				development = new Dictionary<int, string> ();
			
			string result = num.ToString ();
			
			if (isDevelopment && development.ContainsKey (num))
				development.TryGetValue (num, out result);
			else if (!isDevelopment && miscNumbers.ContainsKey (num))
				miscNumbers.TryGetValue (num, out result);
			
			return result;
		}

		/// <summary>
		/// It is declared after ToText but is still ready before the first call, because static
		/// field initializers run when the type is initialized, not in member order.
		/// </summary>
		private static Dictionary<int, string> development = new Dictionary<int, string> ();
	}

}
