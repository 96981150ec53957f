/*
 * Supplies a PropertyGrid with properties built at run time instead of from compiled members. The
 * class implements ICustomTypeDescriptor, so the grid asks it, not reflection, for properties, and
 * it answers with its own collection of DynamicProperty descriptors. Callers fill that collection
 * through AddProperty, which updates a property already present under the same category and name,
 * or else adds a new one. Each DynamicProperty holds its own value, so the grid's reads and writes
 * go to the descriptor rather than to any component. MaxLength records the longest name or value
 * text added so far.
 */
using System.ComponentModel;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using Microsoft.Win32;
using System.Drawing.Design;


namespace QUARATRO.Settings
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PropertyGridObject : System.ComponentModel.Component, ICustomTypeDescriptor
    {
        /// <summary>
        /// Holds every property shown to the grid; the indexers, Size and the ICustomTypeDescriptor
        /// property queries all read this one collection.
        /// </summary>
        private PropertyDescriptorCollection propertyCollection= null;
        private int _maxLength = 0;

        /// <summary>
        /// The setter ignores smaller values, so MaxLength only grows: adding "TimeStamp" with
        /// value "t" to an empty object sets it to 9, and the 1 from "t" leaves it at 9.
        /// </summary>
        public int MaxLength { get { return _maxLength; } set { if (value > _maxLength) { this._maxLength = value; } } }

        public PropertyGridObject()
        {
            // Built from an array so the collection is writable, which AddProperty needs for Add
            // to succeed.
            propertyCollection = new PropertyDescriptorCollection(new PropertyDescriptor[]{ });
        }
        /// <summary>
        /// Uses the given collection itself. AddProperty casts its entries to DynamicProperty and
        /// calls Add on it, so it should hold only DynamicProperty items and must not be read-only.
        /// </summary>
        public PropertyGridObject(PropertyDescriptorCollection propdescoll)
        {
            propertyCollection = propdescoll;
        }

        public void AddProperty(string propName, object propValue, string propDesc, string propCat, Type propType)
        {
            AddProperty(propName, propValue, propDesc, propCat, propType, false, false);
        }

        /// <summary>
        /// Lookup uses category and name together, so the same name in two categories gives two
        /// properties. A match gets the new value, description and category but keeps its type and
        /// read-only flag, and MaxLength is left unchanged. A new property needs a non-null value,
        /// because the length of its ToString text feeds MaxLength.
        /// </summary>
        public void AddProperty(string propName, object propValue, string propDesc, string propCat, Type propType, bool isReadOnly, bool isExpandable)
        {
            PropertyGridObject.DynamicProperty dynProperty = (PropertyGridObject.DynamicProperty)doExist(propCat, propName);
            if (dynProperty != null)
            {
                dynProperty.SetValue(null, propValue);
                dynProperty.setDescription(propDesc);
                dynProperty.setCategory(propCat);
                return;
            }

            dynProperty = new PropertyGridObject.DynamicProperty(propName, propValue, propDesc, propCat, propType, isReadOnly, isExpandable);

            propertyCollection.Add(dynProperty);
            MaxLength = propName.Length;
            MaxLength = propValue.ToString().Length;
        }

        /// <summary>
        /// Linear, case-sensitive search on both Category and Name; it returns the first match, or
        /// null when nothing matches.
        /// </summary>
        public PropertyDescriptor doExist(string cat, string setting)
        {
            for (int i = 0; i < propertyCollection.Count; i++)
            {
                if (propertyCollection[i].Category.Equals(cat) && propertyCollection[i].Name.Equals(setting))
                {
                    return propertyCollection[i];
                }
            }
            return null;
        }

        public DynamicProperty this[int index]
        {
            get
            {
                return (DynamicProperty)propertyCollection[index];
            }
        }
        public int Size()
        {
            return propertyCollection.Count;
        }

        /// <summary>
        /// Looks up by name only, through the collection's own indexer, without the category. The
        /// cast passes null through when nothing matches.
        /// </summary>
        public DynamicProperty this[string name]
        {
            get
            {
                return (DynamicProperty)propertyCollection[name];
            }
        }
        /// <summary>
        /// Each TypeDescriptor call here and below passes true for noCustomTypeDesc, so it reads
        /// this class's default metadata instead of calling back into this ICustomTypeDescriptor
        /// and recursing.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// The first property added becomes the default; an empty collection yields null.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            PropertyDescriptorCollection pdc = GetAllProperties();

            if (pdc.Count > 0)
            {
                return pdc[0];
            }
            else
            {
                return null;
            }
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// The attribute filter is ignored, so every property is returned whatever the grid asks
        /// for.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetAllProperties();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetAllProperties();
        }

        /// <summary>
        /// The grid passes this owner as the component to DynamicProperty, which ignores it.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        private PropertyDescriptorCollection GetAllProperties()
        {
            return propertyCollection;
        }

        /// <summary>
        /// Stores its value, description and category in itself; no override reads the component
        /// argument. The base gets no attributes, so editing and conversion follow PropertyType
        /// alone.
        /// </summary>
        public class DynamicProperty : PropertyDescriptor
        {
            private string propName;
            private object propValue;
            private string propDescription;
            private string propCategory;
            private Type propType;
            private bool isReadOnly;
            private bool isExpandable;

            public DynamicProperty(string pName,
                object pValue,
               string pDesc,
               string pCat,
               Type pType,
               bool readOnly,
               bool expandable) : base(pName, new Attribute[] { })
            {
                this.propName = pName;
                this.propValue = pValue;
                this.propDescription = pDesc;
                this.propCategory = pCat;
                this.propType = pType;
                this.isReadOnly = readOnly;
                this.isExpandable = expandable;
            }
            /// <summary>
            /// Null, because the value does not live on a component type.
            /// </summary>
            public override Type ComponentType
            {
                get { return null; }
            }

            public override String Category
            {
                get { return this.propCategory; }
            }

            public override Boolean IsReadOnly
            {
                get { return this.isReadOnly; }
            }

            public override Type PropertyType
            {
                get { return this.propType; }
            }
            /// <summary>
            /// Used by AddProperty when a property is re-added; name and type stay fixed from
            /// construction.
            /// </summary>
            public void setDescription(string des)
            {
                this.propDescription = des;
            }
            public void setCategory(string cat)
            {
                this.propCategory = cat;
            }
            /// <summary>
            /// Reset is always offered and clears the value to null.
            /// </summary>
            public override Boolean CanResetValue(Object component)
            {
                return true;
            }

            public override Object GetValue(Object component)
            {
                return this.propValue;
            }

            public override void SetValue(Object component, Object value)
            {
                this.propValue = value;
            }

            public override void ResetValue(Object component)
            {
                this.propValue = null;
            }

            /// <summary>
            /// False marks the value as never differing from a default, so the grid does not show
            /// it as changed and designer serialization skips it.
            /// </summary>
            public override Boolean ShouldSerializeValue(Object component)
            {
                return false;
            }
            public override string Description
            {
                get { return propDescription; }
            }
        }
    }
}
