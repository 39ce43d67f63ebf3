using System;

namespace Common.A2L
{
  /// <summary>
  /// Defines a parameter of a A2L element class.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class A2LParameterAttribute : Attribute
  {
    /// <summary>
    /// Zero-based position of the argument in the element's parameter list.
    /// </summary>
    public int ParameterIndex;
    /// <summary>
    /// Defines wether this element is using late binding.
    /// </summary>
    public bool IsLateBinding;
    /// <summary>
    /// Defines 'null' string.
    /// </summary>
    public string NullString;

    public A2LParameterAttribute(int parameterIndex)
    {
      ParameterIndex = parameterIndex;
    }
  }

  /// <summary>
  /// Defines a keyword of a A2L element class.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class A2LKeywordAttribute : Attribute
  {
    public string KeyWord;
    public int ArrayIndex;
    /// <summary>
    /// Used together with ArrayIndex to map a keyword onto one slot of an array.
    /// </summary>
    public int ArraySize;
    /// <summary>
    /// Defines wether this element is using late binding.
    /// </summary>
    public bool IsLateBinding;
    /// <summary>
    /// Defines 'null' string.
    /// </summary>
    public string NullString;

    // Flag Handling
    public Type KeywordsEnum;
    public bool IsFlag;
    /// <summary>
    /// Overrides name of element. Attention! Kills late binding.
    /// </summary>
    public string ElementName;

    /// <summary>
    /// Used for flag properties that are identified by KeywordsEnum rather than by a keyword name.
    /// </summary>
    public A2LKeywordAttribute()
    {
    }

    public A2LKeywordAttribute(string keyWord)
    {
      KeyWord = keyWord;
    }
  }
}
