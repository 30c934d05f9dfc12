/*
 * Key for a two-column index; its value is a SortState holding one key per column. FileIndex calls
 * SetSerializers with the two column serializers before any Write or Read. Write and Read then
 * handle the first part and then the second, through those serializers.
 */
using System.IO;
using App.Caching;

namespace App.Data
{
	// A key over a pair of columns; as a serializer it writes both parts of such keys.
	internal class CompositeKey : IndexKey, IFieldSerializer
	{
		private SortState myState;

		private IFieldSerializer myFirstSerializer;

		private IFieldSerializer mySecondSerializer;

		public CompositeKey() : base(null)
		{
		}

		public CompositeKey(SortState state) : base(null)
		{
			myState = state;
		}

		public override object GetValue()
		{
			return myState;
		}

		public override void SetValue(object value)
		{
			myState = (SortState)value;
		}

		/// <summary>
		/// Ordering is whatever SortState.CompareTo defines, and other must also hold a SortState.
		/// </summary>
		public override int CompareTo(IndexKey other)
		{
			return myState.CompareTo((SortState)other.GetValue());
		}

		// A part without a value matches every value of that part.
		public override bool Matches(IndexKey other)
		{
			SortState state = (SortState)other.GetValue();
			// Only the second part may be left without a value; the first part must always match.
			if (!myState.First.Matches(state.First))
			{
				return false;
			}
			return myState.Second == null || myState.Second.GetValue() == null || myState.Second.Matches(state.Second);
		}

		internal void SetSerializers(IFieldSerializer first, IFieldSerializer second)
		{
			myFirstSerializer = first;
			mySecondSerializer = second;
		}

		public void Write(BinaryWriter writer, IndexKey key)
		{
			SortState state = (SortState)key.GetValue();
			myFirstSerializer.Write(writer, state.First);
			mySecondSerializer.Write(writer, state.Second);
		}

		public void Read(BinaryReader reader, IndexKey key)
		{
			SortState state = (SortState)key.GetValue();
			myFirstSerializer.Read(reader, state.First);
			mySecondSerializer.Read(reader, state.Second);
		}
	}
}
