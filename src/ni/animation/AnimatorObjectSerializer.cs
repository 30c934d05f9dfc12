/*
 * Assembles the JSON for one animated object: its name, category, an optional composite flag, its
 * sequences and its parts. Sequence and part serializers are appended through their JSON, and the
 * sequence serializers are also kept in a list for callers that need them after adding.
 */
using System;
using System.Collections.Generic;
using ni.serialization;
using UnityEngine;
using Object = System.Object;

namespace ni.animation
{
	public class AnimatorObjectSerializer
	{
		private JsonSerializer mySerializer = new JsonSerializer();

		private List<AnimatorSequenceSerializer> mySequenceSerializers = new List<AnimatorSequenceSerializer>();

		private JsonSerializer.Array mySequences;
		private JsonSerializer.Array myParts;

		private string myName;
		private string myCategory;

		public AnimatorObjectSerializer(string name, string category, bool isComposite)
		{
			Name = name;
			Category = category;
			if (isComposite)
			{
			    // Written only when true; on load, AnimatorRegistry gives composite objects a
			    // fully transparent atlas instead of the file's atlas.
			    mySerializer.add("composite", true);
			}
			mySequences = mySerializer.addArray("sequences");
		}

		public string Name
		{
			get { return myName; }
			set
			{
				myName = value;
				mySerializer.add("name", myName);
			}
		}

		public string Category
		{
			get { return myCategory; }
			set
			{
				myCategory = value;
				// Stored under "t"; the registry loader copies it into "category".
				mySerializer.add("t", myCategory);
			}
		}

		public void addSequence(AnimatorSequenceSerializer sequenceSerializer)
		{
			Sequences.addItem(sequenceSerializer.Serializer);
			mySequenceSerializers.Add(sequenceSerializer);
		}

		public void addPart(AnimatorPartSerializer partSerializer)
		{
			Parts.addItem(partSerializer.Serializer);
		}

		public JsonSerializer Serializer
		{
			get { return mySerializer; }
		}

		public List<AnimatorSequenceSerializer> SequenceSerializers
		{
			get { return mySequenceSerializers; }
		}

		public JsonSerializer.Array Sequences
		{
			get { return mySequences; }
		}

		public JsonSerializer.Array Parts
		{
			get
			{
				if (myParts == null)
				{
					myParts = mySerializer.addArray("parts");
				}

				return myParts;
			}
		}
	}
}
