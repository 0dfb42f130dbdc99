/*
 * Lets objects shown in a property grid show localized property names and descriptions in a chosen
 * order. GlobalizedObject implements ICustomTypeDescriptor and hands every query to the default
 * TypeDescriptor, except GetProperties. That method wraps each property in a
 * GlobalizedPropertyDescriptor and sorts the result with PropertyOrderPair. The descriptor builds
 * resource keys from class and property attributes (prefix, resource class names, property name or
 * description) and looks them up through ResourceManagement.GetResource. When no string is found,
 * it falls back to the plain property name. Category text is localized by
 * GlobalizedCategoryAttribute, whose table the descriptor's Attributes getter fills in.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.Security;

namespace Alrodor.Common.Globalization
{
    //
    // GlobalizedObject.cs
    //
    // This class is the parent class of all globalized objects.
    // 
    // It supports .NET "Custom Type Description". Mainly to provide location-
    // specific Properties (Properties with localized attributes).
    //
    
    
    
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        /// <summary>
        /// Resource key for the property's display name; when left empty, the descriptor uses the
        /// property's own display name as the key.
        /// </summary>
        private string resourceName = "";   // resource init
        /// <summary>
        /// The descriptor appends ".Description" to this key for the description lookup; when it is
        /// empty, the property's display name is used as the base key.
        /// </summary>
        private string resourceDescription = "";
        private string resourceTable = "";
        
        //
        // attribute constructor (we should input property names)
        //
        public GlobalizedPropertyAttribute(string name)
        {
            this.resourceName =  name;
        }
        
        //
        // properties
        //
        public string Name 
        {
            get { return resourceName;}
            set { resourceName = value;}
        }
        
        public string Description
        {
            get{ return resourceDescription;}
            set { resourceDescription = value;}
        }		

        public string Table
        {
            get { return resourceTable;}
            set { resourceTable = value;}
        }
    }
    
    //
    // GlobalizedPropertyOrder
    //
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public class GlobalizedPropertyOrderAttribute : Attribute
    {
        /// <summary>
        /// Sort key where lower values come first; properties without this attribute count as 0.
        /// </summary>
        private int order;	
        
        public GlobalizedPropertyOrderAttribute(int order)
        {
            this.order = order;
        }
        
        public int Order 
        {
            get { return order; }
            set { order = value; }
        }
    }
    
    /// <summary>
    /// Several instances are allowed: DisplayName tries each named resource class in turn until one
    /// yields a string, while Description uses only the first one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited=true)]
    public class GlobalizedResourceNameAttribute : Attribute
    {
        private string mClassName = string.Empty; 
        
        public GlobalizedResourceNameAttribute(string className)
        {
            this.mClassName = className;
        }
        
        public string ClassName
        {
            get { return mClassName; }
        }
    }
    
    [AttributeUsage(  AttributeTargets.Class,AllowMultiple=false,Inherited=true)]
    public class GlobalizedObjectAttribute : Attribute
    {
        private string resourceTable = "";
        //
        // attribute constructor
        //
        public GlobalizedObjectAttribute(string name)
        {
            this.resourceTable =  name;
        }
        
        //
        // properties
        //
        public string Table 
        {
            get { return resourceTable;}
        }
    }
    
    /// <summary>
    /// The prefix is joined with a dot in front of every resource key of the class's properties,
    /// e.g. prefix "Grid" and key "Width" give "Grid.Width".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public class GlobalizedResourcePrefixAttribute : Attribute
    {
        private string mResourcePrefix = "";
        
        public GlobalizedResourcePrefixAttribute(string resourcePrefix)
        {
            this.mResourcePrefix = resourcePrefix;
        }
        
        public string ResourcePrefix
        {
            get { return mResourcePrefix; }
        }
    }
    
    
    /// <summary>
    /// A category whose text is localized through a ResourceManager. The table name must be set
    /// before Category is first read, because CategoryAttribute localizes only once; the
    /// descriptor's Attributes getter sets it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public class GlobalizedCategoryAttribute : CategoryAttribute
    {
        private string table = "";
        
        public GlobalizedCategoryAttribute() :  base()
        {}
        
        public GlobalizedCategoryAttribute(string name) : base(name)
        {}
        
        public string TableName
        {
            get{ return table;}
            set{ table = value;}
        }
        
        protected override string GetLocalizedString(string value)
        {
            // The base result is thrown away; only the lookup below decides the text.
            base.GetLocalizedString(value);
            
            // The table is used as the resource base name inside the assembly that contains this
            // attribute class, which need not be the component's assembly.
            ResourceManager rm = new ResourceManager(table, 
                System.Reflection.Assembly.GetExecutingAssembly());
            try 
            {
                return rm.GetString(value);
            } catch
            {
                // Any lookup failure, such as a missing resource set, falls back to the
                // untranslated category name.
                return value;
            }
        }
    }
    
    /// <summary>
    /// Wraps an existing property descriptor. Value access, type and reset calls pass through to
    /// the wrapped descriptor, while the display name, description, category table and read-only
    /// flag are supplied here.
    /// </summary>
    public class GlobalizedPropertyDescriptor : PropertyDescriptor
    {
        //
        // global variables
        //
        private PropertyDescriptor basePropertyDescriptor;
        /// <summary>
        /// Defaults to false and is what IsReadOnly reports. A wrapped property therefore shows as
        /// editable unless ReadOnly is set to true, whatever the wrapped descriptor says.
        /// </summary>
        private bool isReadOnly;
        private string localizedName = "";
        private string localizedDescription = "";
        private string lastCulture = "";
        
        /// <summary>
        /// The base constructor copies the name and attributes from the wrapped descriptor, and the
        /// wrapped one is also kept for delegation.
        /// </summary>
        public GlobalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor) :
            base(basePropertyDescriptor)
        {
            this.basePropertyDescriptor = basePropertyDescriptor;
        }
        
        
        //
        // properties
        //
        public bool ReadOnly { get { return isReadOnly;}  set{ isReadOnly = value;}    }
        
        //
        // attributes
        //
        public override AttributeCollection Attributes
        {
            get 
            {
                AttributeCollection atts = basePropertyDescriptor.Attributes;

                // Stamps each GlobalizedCategoryAttribute with the component's full type name as
                // its table, e.g. type Grid in namespace App.Ui gives "App.Ui.Grid". The same
                // collection is returned, so the attribute instances are changed in place.
                foreach(Attribute attr in atts) 
                {
                    if (attr is GlobalizedCategoryAttribute)
                    {
                        GlobalizedCategoryAttribute category = (GlobalizedCategoryAttribute)attr;
                        category.TableName = basePropertyDescriptor.ComponentType.Namespace + "." +
                            basePropertyDescriptor.ComponentType.Name;
                    }				
                }

                return atts;
            }
        }
        
        
        //
        // methods
        //
        public override bool CanResetValue(object component)
        {
            return basePropertyDescriptor.CanResetValue(component);
        }
        
        //
        // propertyDesriptor overrides
        //
        public override Type ComponentType   {  get { return basePropertyDescriptor.ComponentType;}  }
        
        /// <summary>
        /// Has an empty body, so messages passed from the catch blocks are discarded.
        /// </summary>
        private void DebugMessage(string message)
        {
        }
        
        /// <summary>
        /// Returns the first GlobalizedResourcePrefixAttribute found on the component type or,
        /// because the flag is true, on its base classes. It returns an empty string when there is
        /// none or when the lookup throws.
        /// </summary>
        public string ResourcePrefix
        {
            get
            {
                string resourcePrefixId = string.Empty;
                try
                {
                    object[] resourcePrefix = basePropertyDescriptor.ComponentType.GetCustomAttributes(typeof(GlobalizedResourcePrefixAttribute), true);
                    if (resourcePrefix != null && resourcePrefix.Length > 0)
                    {
                        resourcePrefixId = ((GlobalizedResourcePrefixAttribute)resourcePrefix[0]).ResourcePrefix;
                    }
                }
                catch(System.IndexOutOfRangeException iox)
                {
                    DebugMessage(iox.Message);
                }
                catch(Exception ex)
                {
                    DebugMessage(ex.Message);
                }
                return resourcePrefixId;
            }
        }
        
        /// <summary>
        /// Caches the localized display name after the first non-empty result; it is not refreshed
        /// if the UI culture changes later.
        /// </summary>
        private string mDisplayName = string.Empty;

        public override  string DisplayName  
        {
            get 
            { 
                // An empty lookup result leaves the cache empty, so the whole lookup runs again on
                // the next read.
                if (mDisplayName.Length == 0)
                {
                    lastCulture = Thread.CurrentThread.CurrentUICulture.Name;
                    string resourceTableId = string.Empty;
                    string resourceId = string.Empty;
                    string resourcePrefixId = string.Empty;
                    string resourceClassId = string.Empty;

                    resourcePrefixId = ResourcePrefix; // Get the resource prefix

                    // Resource classes named on the type, including inherited ones; they are tried
                    // below in the order this call returns them.
                    object[] resourceClassName = basePropertyDescriptor.ComponentType.GetCustomAttributes(typeof(GlobalizedResourceNameAttribute), true);

                    // Retrieve the Attributes for this property
                    foreach(Attribute attributes in basePropertyDescriptor.Attributes)
                    {
                        // An exact type match is required, so a subclass of
                        // GlobalizedPropertyAttribute is not picked up here.
                        if (attributes.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                        {
                            resourceId = ((GlobalizedPropertyAttribute)attributes).Name;
                            resourceTableId = ((GlobalizedPropertyAttribute)attributes).Table;
                        } 
                    } // End of attribute retrieval

                    if (resourceTableId.Length == 0) // Check to see if the table has been set
                    {
                        GlobalizedObjectAttribute[] classAttributes = (GlobalizedObjectAttribute[])(basePropertyDescriptor.ComponentType.GetCustomAttributes(typeof(GlobalizedObjectAttribute), false));
                        if (classAttributes.Length > 0)
                        {
                            resourceTableId = (classAttributes[0]).Table;
                        }
                    }

                    if (resourceTableId.Length == 0) // If the resourceTableId is empty, then 
                    {
                        resourceTableId = basePropertyDescriptor.ComponentType.Namespace + "." + basePropertyDescriptor.ComponentType.Name;
                    }

                    // Without an attribute name, the key is the property's plain display name,
                    // e.g. "Width", or "Grid.Width" once a prefix is added.
                    if (resourceId.Length == 0)
                    {
                        resourceId = basePropertyDescriptor.DisplayName;
                    }

                    if (resourcePrefixId.Length > 0)
                    {
                        resourceId = string.Format("{0}.{1}", resourcePrefixId, resourceId);
                    }

                    string resourceString = null;
                    try
                    {
                        // This will allow use to use a default resource table in the component

                        if (resourceClassName.Length == 0)
                        {
                            // Without a GlobalizedResourceNameAttribute, the resource class comes
                            // from the name of the component type's base class.
                            resourceString = Alrodor.Common.ResourceManagement.GetResource(basePropertyDescriptor.ComponentType.BaseType.Name, 
                                basePropertyDescriptor.ComponentType.Assembly, resourceId);
                        }
                        else
                        {
                            // Each named class is asked in turn and the first non-null string
                            // wins; if all of them return null, the fallback below applies.
                            foreach(Attribute classAttribute in resourceClassName)
                            {
                                resourceClassId = ((GlobalizedResourceNameAttribute)classAttribute).ClassName;

                                resourceString = Alrodor.Common.ResourceManagement.GetResource(resourceClassId, 
                                    basePropertyDescriptor.ComponentType.Assembly, resourceId);

                                if (resourceString != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    catch(System.IndexOutOfRangeException iox)
                    {
                        // Lookup failures of every kind are caught here and leave resourceString
                        // null, so the fallback below still produces a name.
                        DebugMessage(iox.Message);
                    }
                    catch(System.Resources.MissingManifestResourceException mx)
                    {
                        DebugMessage(mx.Message);
                    }
                    catch(Exception ex)
                    {
                        DebugMessage(ex.Message + "\n\nCould not find:  " + basePropertyDescriptor.ComponentType.BaseType.Name 
                            + "." + resourceId);
                    }
                
                    // A null result, including one left by a caught exception, falls back to the
                    // wrapped descriptor's display name.
                    localizedName = resourceString != null ? resourceString : basePropertyDescriptor.DisplayName;
                    mDisplayName = localizedName;
                }
                return mDisplayName;
            }
        }			

        /// <summary>
        /// Rebuilt on every read, unlike DisplayName. The key is the attribute's Description, or
        /// else the display name, then the prefix, then ".Description"; e.g. prefix "Grid" and
        /// property "Width" give "Grid.Width.Description".
        /// </summary>
        public override string Description
        {
            get
            {
                string resourcePrefixId = string.Empty;
                lastCulture = Thread.CurrentThread.CurrentUICulture.Name;
                string resourceTableId = string.Empty;
                string resourceId = string.Empty;
                string resourceClassName = string.Empty;

                object[] resourcePrefix = basePropertyDescriptor.ComponentType.GetCustomAttributes(typeof(GlobalizedResourcePrefixAttribute), true);

                // No null check is needed here, because GetCustomAttributes returns an empty array
                // when nothing matches.
                if (resourcePrefix.Length > 0) 
                {
                  resourcePrefixId = ((GlobalizedResourcePrefixAttribute)resourcePrefix[0]).ResourcePrefix;
                }

                // The same array variable is reused for resource class names, and only the first
                // named class is consulted.
                resourcePrefix = basePropertyDescriptor.ComponentType.GetCustomAttributes(typeof(GlobalizedResourceNameAttribute), true);
                if (resourcePrefix.Length > 0) 
                {
                    resourceClassName = ((GlobalizedResourceNameAttribute)resourcePrefix[0]).ClassName;
                }

                foreach(Attribute attributes in basePropertyDescriptor.Attributes)
                {

                    if (attributes.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                    {
                        resourceId = ((GlobalizedPropertyAttribute)attributes).Description;
                        resourceTableId = ((GlobalizedPropertyAttribute)attributes).Table;
                    } 
                } 

                if (resourceTableId.Length == 0)
                {
                    GlobalizedObjectAttribute[] ac = (GlobalizedObjectAttribute[])(basePropertyDescriptor.ComponentType.GetCustomAttributes(typeof(GlobalizedObjectAttribute), false));
                    if (ac.Length > 0)
                    {
                        resourceTableId = ac[0].Table;
                    }
                }

                if (resourceTableId.Length == 0)
                {
                    resourceTableId = basePropertyDescriptor.ComponentType.Namespace + "." + basePropertyDescriptor.ComponentType.Name;
                }

                if (resourceId.Length == 0)
                {
                    resourceId = basePropertyDescriptor.DisplayName;
                }

                if (resourcePrefixId.Length > 0)
                {
                    resourceId = string.Format("{0}.{1}", resourcePrefixId, resourceId);
                }

                string resourceString = null;

                try
                {
                    // With no named class, the base type's name supplies the resource class, as in
                    // DisplayName.
                    if (resourceClassName == string.Empty)
                    {
                        resourceString = Alrodor.Common.ResourceManagement.GetResource(basePropertyDescriptor.ComponentType.BaseType.Name, 
                            basePropertyDescriptor.ComponentType.Assembly, resourceId + ".Description");
                    }
                    else
                    {
                        resourceString = Alrodor.Common.ResourceManagement.GetResource(resourceClassName, 
                            basePropertyDescriptor.ComponentType.Assembly, resourceId + ".Description");
                    }
                }
                catch(System.IndexOutOfRangeException iox)
                {
                    DebugMessage(iox.Message);
                }
                catch(System.Resources.MissingManifestResourceException mx)
                {
                    DebugMessage(mx.Message);
                }
                catch(Exception ex)
                {
                    DebugMessage(ex.Message + "\n\nCould not find:  " + basePropertyDescriptor.ComponentType.BaseType.Name 
                        + "." + resourceId + ".Description");
                }

                // A missing description gives an empty string rather than the wrapped descriptor's
                // own description.
                localizedDescription = resourceString != null ? resourceString : "";
                return localizedDescription;
            }
        }


        /// <summary>
        /// Value access goes straight to the wrapped descriptor, so the real property's getter and
        /// setter run.
        /// </summary>
        public override object GetValue(object component)
        {
            return basePropertyDescriptor.GetValue(component);
        }
        public override bool IsReadOnly  {  get { return isReadOnly;}  }
        public override string Name  {  get { return basePropertyDescriptor.Name;}  }
        public override Type PropertyType  {   get { return basePropertyDescriptor.PropertyType;} }

        public override void ResetValue(object component)
        {
            basePropertyDescriptor.ResetValue(component);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return basePropertyDescriptor.ShouldSerializeValue(component);
        }
        public override void SetValue(object component, object value)
        {
            basePropertyDescriptor.SetValue(component, value);
        }


    }
    ///
    /// Common code shared by all globalized objects
    ///
    public class GlobalizedObject : ICustomTypeDescriptor
    {		
        /// <summary>
        /// Built on the first GetProperties call and then returned by every later call, whatever
        /// attribute filter those calls pass.
        /// </summary>
        private PropertyDescriptorCollection globalizedProps = null;

        //
        // ICustomTypeDescriptor interface members
        //
        public string GetClassName()   {      return TypeDescriptor.GetClassName(this, true);            }
        /// <summary>
        /// Each member here defers to the default TypeDescriptor with noCustomTypeDesc set to true.
        /// This reads the class's own metadata instead of calling back into this
        /// ICustomTypeDescriptor, which in GetProperties would otherwise recurse.
        /// </summary>
        public AttributeCollection GetAttributes()   {     return TypeDescriptor.GetAttributes(this, true);    }
        public string GetComponentName()   {        return TypeDescriptor.GetComponentName(this, true);            }
        public TypeConverter GetConverter()   {    return  TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent()   {       return  TypeDescriptor.GetDefaultEvent(this, true);      }
        public PropertyDescriptor GetDefaultProperty()   {          return  TypeDescriptor.GetDefaultProperty(this, true);          }
        public object GetEditor(Type editorBaseType)   {     return  TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes)   {         return  TypeDescriptor.GetEvents(this, attributes, true);   }
        public EventDescriptorCollection GetEvents()   {        return TypeDescriptor.GetEvents(this, true);       }

        ///
        ///
        /// This is where it all happens. Each time a property grid object
        /// is created for our type, this method will be called.  Every
        /// property is wrapped in a globalized descriptor, and the
        /// collection is sorted by the GlobalizedPropertyOrderAttribute
        /// and then by name.
        ///
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            if (globalizedProps == null)
            {
                // Get the collection of properties
                PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(this, attributes, true);
                ArrayList orderedProperties = new ArrayList();
                ArrayList sortedNames = new ArrayList();
                globalizedProps = new PropertyDescriptorCollection(null);

                // For each property use a custom property descriptor
                foreach(PropertyDescriptor descriptor in baseProps)
                {
                    GlobalizedPropertyOrderAttribute orderAttr = (GlobalizedPropertyOrderAttribute)descriptor.Attributes[typeof(GlobalizedPropertyOrderAttribute)];
                    if (orderAttr != null)
                    {
                        orderedProperties.Add(new PropertyOrderPair(descriptor.Name, orderAttr.Order));
                    }
                    else
                    {
                        // Unordered properties get 0, so they sort ahead of any positive order.
                        // For example, A(2), B(none) and C(1) end up as B, C, A once
                        // ArrayList.Sort applies PropertyOrderPair.CompareTo.
                        orderedProperties.Add(new PropertyOrderPair(descriptor.Name, 0));
                    }
                    globalizedProps.Add(new GlobalizedPropertyDescriptor(descriptor));
                }
                orderedProperties.Sort();
                foreach (PropertyOrderPair pair in orderedProperties)
                {
                    sortedNames.Add(pair.Name);
                }
                // Sort(string[]) places the listed names first, in the given order. Every property
                // is listed, so the whole collection follows the pair order.
                globalizedProps = globalizedProps.Sort((string[])sortedNames.ToArray(typeof(string)));
                return globalizedProps;
            }
            return globalizedProps;
        }




        ///
        /// Called to get the properties of this type.
        ///
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        //
        // Called to get the owner of a property
        //
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The property grid reads and writes values on this object itself.
            return this;
        }

    }

   
    /// <summary>
    /// Sort key for GetProperties: order value ascending, then name.
    /// </summary>
    public class PropertyOrderPair : IComparable
    {
        private int _order;
        private string _name;

        public string Name
        {
            get{ return _name; }
        }

        public PropertyOrderPair(string name, int order)
        {
            _order = order;
            _name = name;
        }

        /// <summary>
        /// Lower order sorts first, and equal orders fall back to String.Compare on the names. The
        /// argument must be a PropertyOrderPair, or the cast throws InvalidCastException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            int otherOrder = ((PropertyOrderPair)obj)._order;
            if (otherOrder == _order)
            {
                string otherName = ((PropertyOrderPair)obj)._name;
                return String.Compare(_name, otherName);
            }
            else if (otherOrder > _order)
            {
                return -1;
            }
            return 1;
        }
    }

    /// <summary>
    /// An object that sorts the properties by the specified proprty order.
    /// </summary>
    public class PropertyOrderComparer : IComparable
    {
        //
        // class properties
        //
        private string propertyName;
        private int propertyOrder;

        //
        // constructors
        //
        public PropertyOrderComparer(string propertyName, int propertyOrder)
        {
            this.propertyName = propertyName;
            this.propertyOrder = propertyOrder;
        }


        //
        // member properties
        //
        public string PropertyName
        {
            get { return this.propertyName; }
        }

        public int PropertyOrder
        {
            get { return this.propertyOrder; }
        }

        //
        // member functions
        //
        public int CompareTo(Object obj)
        {
            // When the other item's order is 0 the names are compared, otherwise the orders are,
            // regardless of this item's own order; this order 3 against other order 0 therefore
            // compares by name. An object of another type, or null, gives -1.
            PropertyOrderComparer propertyOrder = obj as PropertyOrderComparer;

            if (propertyOrder != null)
            {
                if (propertyOrder.PropertyOrder == 0)
                {
                    return this.propertyName.CompareTo(propertyOrder.propertyName);
                }
                else
                {
                    return this.propertyOrder.CompareTo(propertyOrder.PropertyOrder);
                }
            }
            else
            {
                return (-1);
            }
        }
    }
}
