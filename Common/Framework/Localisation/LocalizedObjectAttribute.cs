using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
 
namespace Common.Framework.Localisation
{
 [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited = false)]
 public class LocalizedObjectAttribute : Attribute
 {
  private string mTableName;
  private Type mClassType;
 
  public LocalizedObjectAttribute(string TableName, Type ClassType)
  {
   mTableName = TableName;
   mClassType = ClassType;
  }
 
  public PropertyDescriptorCollection GetProperties()
  {
   //check if the descriptor has been initialized for the current type:
   PropertyDescriptorCollection Collection = LocalizedStore.GetCollection(mClassType.FullName);
   lock (Collection) //don't allow two accesses to this collection at the same time
   {
    if (Collection.Count == 0)
    {
     //the collection needs to be initialized:
     Initialize(Collection);
    }
   }
   return Collection;
  }
 
  private void Initialize(PropertyDescriptorCollection Collection)
  {
   ResourceManager ResManager = null;
   Type lastType = null;
 
   foreach (PropertyDescriptor Descriptor in TypeDescriptor.GetProperties(mClassType))
   {
    if (mClassType.GetProperty(Descriptor.Name).GetCustomAttributes(typeof(RuntimePropertyAttribute), true).Length > 0)
    {
     //we need to make sure we're using the right resource file.
     //in the case of inherited properties, we need to switch appropriately.
     if (lastType != Descriptor.ComponentType)
     {
      //in the case of inherited properties, look for the
      //attribute at the level of the type owning the property:
      LocalizedObjectAttribute[] Attribs = (LocalizedObjectAttribute[])(Descriptor.ComponentType.GetCustomAttributes(this.GetType(), true));
      if(Attribs.Length > 0)
      {
              ResManager = new ResourceManager(Attribs[0].mTableName, Descriptor.ComponentType.Assembly);
      }
      else
      {
              ResManager = new ResourceManager(mTableName, Descriptor.ComponentType.Assembly);
      }
      lastType = Descriptor.ComponentType;
     }
 
     //look up the localized properties:
     string DisplayName = GetString(ResManager, Descriptor.ComponentType.Name + "_" + Descriptor.DisplayName);
     string Description = GetString(ResManager, Descriptor.ComponentType.Name + "_" + (Descriptor.Description == string.Empty ? Descriptor.DisplayName + "_Description" : Descriptor.Description));
     string Category = GetString(ResManager, "Category_" + (Descriptor.Category == "Sonstiges" ? Descriptor.ComponentType.Name : Descriptor.Category));
 
     //Use a wrapper if a property exists in the resource, otherwise,
     //the default will be used:
     if (DisplayName != null || Description != null || Category != null)
     {
      Collection.Add(new PropertyDescriptorWrapper(Descriptor, DisplayName, Description, Category));
     }
     else
     {
      Collection.Add(Descriptor);
     }
    }
    else
    {
     Collection.Add(Descriptor);
    }
   }
  }
 
  private string GetString(ResourceManager resourceManager, string ressourceEntry)
  {
   try
   {
    return resourceManager.GetString(ressourceEntry);
   }
   catch 
   {
    return null;
   }
  }
 
  public class PropertyDescriptorWrapper : PropertyDescriptor
  {
   //the wrapped property descriptor:
   private PropertyDescriptor mPropertyDescriptor;
 
   //a new display name:
   private string mDisplayName;
 
   //a new description:
   private string mDescription;
 
   //a new category:
   private string mCategory;
 
   //read-only property
   private bool mReadOnly;
 
   //constructor without values:
   public PropertyDescriptorWrapper(PropertyDescriptor PropertyDescriptor) : base(PropertyDescriptor)
   {
    mPropertyDescriptor = PropertyDescriptor;
   }
 
   //constructor with values:
   public PropertyDescriptorWrapper(PropertyDescriptor PropertyDescriptor, string DisplayName, string Description, string Category) : base(PropertyDescriptor)
   {
    mPropertyDescriptor = PropertyDescriptor;
    mDisplayName = DisplayName;
    mDescription = Description;
    mCategory = Category;
   }
 
   public PropertyDescriptor InnerPropertyDescriptor
   {
    get { return mPropertyDescriptor; }
    set { mPropertyDescriptor = value; }
   }
 
   public override bool CanResetValue(object component)
   {
    return mPropertyDescriptor.CanResetValue(component);
   }
 
   public override Type ComponentType
   { 
    get { return mPropertyDescriptor.ComponentType; }
   }
 
   public override string DisplayName
   { 
    get { return mDisplayName == null ? mPropertyDescriptor.DisplayName : mDisplayName; }
   }
 
   public override string Description
   { 
    get { return mDescription == null ? mPropertyDescriptor.Description : mDescription; }
   }
 
   public override string Category
   { 
    get { return mCategory == null ? mPropertyDescriptor.Category : mCategory; }
   }
 
   public override object GetValue(object component)
   {
    return mPropertyDescriptor.GetValue(component);
   }
 
   public override bool IsReadOnly
   { 
    get { return mReadOnly || mPropertyDescriptor.IsReadOnly; } 
   }
 
   public void SetReadOnly(bool value)
   {
    mReadOnly = value;
   }
 
   public override string Name
   { 
    get { return mPropertyDescriptor.Name; }
   }
 
   public override Type PropertyType
   { 
    get { return mPropertyDescriptor.PropertyType; }
   }
 
   public override void ResetValue(object component)
   {
    mPropertyDescriptor.ResetValue(component);
   }
 
   public override bool ShouldSerializeValue(object component)
   {
    return mPropertyDescriptor.ShouldSerializeValue(component);
   }
 
   public override void SetValue(object component, object value)
   {
    mPropertyDescriptor.SetValue(component, value);
   }
  }
 }
}
