/*
 * Exception that carries a Code value, set at construction, to classify the failure.
 */
using System;

namespace MAT.Data
{
  public class MATException : Exception
  {
    public enum Code
    { 
      Unknwown,
      NotSupported
    }

    public readonly Code ExceptionCode;

    public MATException( Code exceptionCode )
    {
      ExceptionCode = exceptionCode;
    }
  }
}
