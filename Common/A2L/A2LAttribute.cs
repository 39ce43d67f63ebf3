using System;

namespace Common.A2L
{
  /// <summary>
  /// Defines a A2L element attribute class to a class and defines the required number of argiments.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public class A2LAttribute : Attribute
  {
    public readonly string ElementType;
    /// <summary>
    /// Number of positional arguments the element takes.
    /// </summary>
    public readonly int ArgumentCount;

    /// <summary>
    /// Class type of the A2L element this class can be added
    /// </summary>
    public Type A2LParentType;

    /// <summary>
    /// Overrides name of element. Attention! Kills late binding.
    /// </summary>
    public string ElementName;
    /// <summary>
    /// Overrides class type of A2L element this A2L element inherits. Attention! Kills late binding.
    /// </summary>
    public Type A2LOverrideType;

    public A2LAttribute(string elementType, int argumentCount)
    {
      ElementType = elementType;
      ArgumentCount = argumentCount;
    }
  }
}
