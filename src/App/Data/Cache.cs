/*
 * Keeps one named value per field object and moves it between a boxed object form and a binary
 * stream. SerialField holds the shared name, index and owner and declares the contract, while
 * DateTimeField and StringField each store one typed value. In each subclass, GetValue, SetValue,
 * ReadValue and WriteValue all go through the same private field, so reading from a stream
 * replaces whatever SetValue stored last, and the reverse. Each subclass also names its own
 * handler, serializer and LayerKind.
 */
using System;
using System.IO;

namespace AppGlobals
{
    internal abstract class SerialField
    {
        protected string fieldName;
        private IViewModel owner;

        protected int index;

        internal SerialField(global::App.Data.Table table, string name, int fieldIndex)
        {
            this.fieldName = name;
            this.index = fieldIndex;
        }

        public string GetFieldName()
        {
            return this.fieldName;
        }

        public void AddToDictionary(global::App.Collections.HashMap<string, object> values)
        {
            values.Put(this.fieldName, this.GetValue());
        }

        public IViewModel GetOwner()
        {
            return this.owner;
        }

        public void SetOwner(IViewModel value)
        {
            this.owner = value;
        }

        public abstract IFieldHandler CreateHandler();

        public abstract global::App.Caching.IFieldSerializer CreateSerializer();

        public abstract object GetValue();

        public abstract void SetValue(object value);

        public abstract object WriteValue(global::System.IO.BinaryWriter writer);

        public abstract void ReadValue(global::System.IO.BinaryReader reader);

        public abstract LayerKind GetKind();
    }
}

namespace App.Data
{
    using System;
    using AppGlobals;
    using AnimationEditor;

    internal class DateTimeField : SerialField
    {
        private global::System.DateTime dateValue;

        internal DateTimeField(Table table, string name, int fieldIndex) : base(table, name, fieldIndex)
        {
        }

        /// <summary>
        /// Reads one Int64 of ticks, the same eight bytes WriteValue writes. A tick count outside
        /// DateTime's range becomes a FieldFormatException instead of the framework's
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void ReadValue(global::System.IO.BinaryReader reader)
        {
            try
            {
                this.dateValue = new global::System.DateTime(reader.ReadInt64());
            } 
            catch (global::System.ArgumentOutOfRangeException)
            {
                throw new FieldFormatException("Invalid DateTime ticks value");
            }
        }

        public override object WriteValue(global::System.IO.BinaryWriter writer)
        {
            // Only Ticks is written, so DateTime.Kind does not survive a write and read; a Utc
            // value comes back as Unspecified.
            writer.Write(this.dateValue.Ticks);
            return this.dateValue;
        }

        public override IFieldHandler CreateHandler()
        {
            return new DateTimeHandler();
        }

        public override global::App.Caching.IFieldSerializer CreateSerializer()
        {
            return new DateTimeSerializer();
        }

        public override object GetValue()
        {
            return this.dateValue;
        }

        /// <summary>
        /// Null becomes DateTime.MinValue, which is zero ticks. Any other value must be a boxed
        /// DateTime, or the unboxing cast throws InvalidCastException.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value == null)
            {
                value = global::System.DateTime.MinValue;
            }

            this.dateValue = (global::System.DateTime)value;
        }

        public override LayerKind GetKind()
        {
            return LayerKind.DateTime;
        }
    }
}

namespace App.Data
{
    using System;
    using AppGlobals;
    using AnimationEditor;

    internal class StringField : SerialField
    {
        private string stringValue;

        internal StringField(Table table, string name, int fieldIndex) : base(table, name, fieldIndex)
        {
        }

        public override object GetValue()
        {
            return this.stringValue;
        }

        /// <summary>
        /// Null becomes an empty string, so after SetValue the field never holds null. A non-string
        /// value makes the cast throw InvalidCastException.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            this.stringValue = (string)value;
        }

        /// <summary>
        /// BinaryReader.ReadString expects a length prefix followed by bytes in the reader's
        /// encoding, which matches what BinaryWriter.Write(string) produces in WriteValue.
        /// </summary>
        public override void ReadValue(global::System.IO.BinaryReader reader)
        {
            this.stringValue = reader.ReadString();
        }

        public override object WriteValue(global::System.IO.BinaryWriter writer)
        {
            // BinaryWriter.Write throws ArgumentNullException on a null string, so SetValue or
            // ReadValue must have stored a value before this runs.
            writer.Write(this.stringValue);
            return this.stringValue;
        }

        public override IFieldHandler CreateHandler()
        {
            return new StringHandler();
        }

        public override global::App.Caching.IFieldSerializer CreateSerializer()
        {
            return new StringSerializer();
        }

        public override LayerKind GetKind()
        {
            return LayerKind.String;
        }
    }
}
