/*
 * Converts between raw (logical) and physical values. Get picks the simplest subclass for a type
 * and its coefficients. Each subclass maps physical to raw as raw = offset + gain * physical,
 * using zero offset or unit gain for the reduced kinds, and inverts that for the way back.
 * PhysicalToRawToPhysical sends a value through the raw side to fit it to an A2L data type. The
 * linear kinds also report their raw-to-physical coefficients through IQuantisationLinear.
 */
using System;
using System.Collections.Generic;
using Common.A2L;

namespace MAT.Data
{
  /// <summary>
  /// Basisklasse
  /// </summary>
  public abstract class Quantisation
  {
    public enum eType
    { 
      None,
      GainOnly,
      OffsetOnly,
      Linear,
      NonLinear
    }

    /// <summary>
    /// Pool of quantisations held by weak references, so an entry in it does not keep its object
    /// alive.
    /// </summary>
    private  static List<WeakReference> Quantisations = new List<WeakReference>();

    /// <summary>
    /// Liefert den Quantisationtyp
    /// </summary>
    public abstract eType Type
    {
      get;
    }

    /// <summary>
    /// Rechnung von Logische Daten in Physische Daten um
    /// </summary>
    /// <param name="Raw"></param>
    /// <returns></returns>
    public abstract Double ToPhysical(Double Raw);

    /// <summary>
    /// Rechnet von physische Daten in logische Daten um
    /// </summary>
    /// <param name="Physical"></param>
    /// <returns></returns>
    public abstract Double ToRaw(Double Physical);

    /// <summary>
    /// Statische Methode zum Erzeugen eines Quantisationsobjektes
    /// </summary>
    /// <param name="type"></param>
    /// <param name="args"></param>
    /// <param name="nullOffset"></param>
    /// <param name="unitTranslator"></param>
    /// <returns></returns>
    public static Quantisation Get( eType type, Double[] args = null, Double nullOffset = 0, IUnitTranslator unitTranslator = null )
    {
        // Degenerate coefficients are reduced to a cheaper class. args must be non-null for every
        // type but None, and must hold exactly one value (OffsetOnly, GainOnly) or two, offset
        // then gain (Linear); any other count throws.
        switch( type )
        {
          case eType.None:
            return new QuantisationNone();

          case eType.OffsetOnly:
            if( args.Length != 1 )
              throw new Exception(string.Format("Quantisation type {0} exspects {1} arguments", type.ToString(), 1 ) );

            if( args[0] == 0 )
              return new QuantisationNone();
            return new QuantisationOffsetOnly( args[0] );

          case eType.GainOnly:
           if( args.Length != 1 )
              throw new Exception(string.Format("Quantisation type {0} exspects {1} arguments", type.ToString(), 1 ) );
            if( args[0] == 1.0 )
              return new QuantisationNone();
            return new QuantisationGainOnly( args[0] );

          case eType.Linear:
            if( args.Length != 2 )
              throw new Exception(string.Format("Quantisation type {0} exspects {1} arguments", type.ToString(), 2 ) );

            // Example: {0, 1} gives QuantisationNone, {0, 2} gain-only with gain 2, {3, 1}
            // offset-only with offset 3, and {3, 2} a full linear object.
            if( args[0] == 0 && args[1] == 1.0 )
              return new QuantisationNone();

            if( args[0] == 0 && args[1] != 1.0 )
              return new QuantisationGainOnly( args[1] );

            if( args[0] != 0 && args[1] == 1.0 )
              return new QuantisationOffsetOnly( args[0] );

            return new QuantisationLinear( args[0], args[1] );

          // NonLinear and any unlisted value give null, which callers must handle.
          default:
            return null;
        }
    }

    // Einhängen in den Pool
    private static void Add( Quantisation NewQuantisation )
    {
      // The argument false means the reference is cleared when the object is collected, without
      // tracking resurrection.
      WeakReference NewReference = new WeakReference( NewQuantisation, false );
      Quantisations.Add( NewReference );
    }

    /// <summary>
    /// Hilfsmethode, wandelt physikalischen Wert über die Quantisation
    /// ein auf den für die "rohen" Daten angegebenen A2L-Datentyp
    /// </summary>
    /// <param name="value"></param>
    /// <param name="dataType"></param>
    /// <returns></returns>
    public Double PhysicalToRawToPhysical( Double value, eA2LDataType dataType )
    {
      // Änderung 17.10.2012
      Double raw = ToRaw( value );

      // The raw value is rounded the way the target integer type would store it, using
      // Math.Round's default to-even rule (2.5 becomes 2), then converted back. Example with
      // offset 0, gain 10 and UByte: 1.234 gives raw 12.34, stored as 12, returned as 1.2.
      switch( dataType )
      {
        case eA2LDataType.UByte:
          raw = (Byte) Math.Round( raw );
          break;
          
        case eA2LDataType.SByte:
          raw = (SByte) Math.Round( raw );
          break;

        case eA2LDataType.UWord:
          raw = (UInt16) Math.Round( raw );
          break;
          
        case eA2LDataType.SWord:
          raw = (Int16) Math.Round( raw );
          break;

        case eA2LDataType.ULint:
          raw = (UInt32) Math.Round( raw );
          break;
          
        case eA2LDataType.SLint:
          raw = (Int32) Math.Round( raw );
          break;
        
        // Float keeps the fraction but drops to single precision; Double and unlisted types pass
        // through unchanged.
        case eA2LDataType.Float:
          raw = (float) raw;
          break;
          
        case eA2LDataType.Double:
          // unverändert
          break;
          
        default:
          // unverändert
          break;
      }

      return ToPhysical( raw );
    }
  }

  #region == Specific Quantisations

  /// <summary>
  /// Identity mapping: raw and physical values are equal, so the linear coefficients are offset 0
  /// and gain 1.
  /// </summary>
  internal class QuantisationNone : Quantisation, IQuantisationLinear
  {
    public override eType Type
    {
      get { return eType.None; }
    }
    
    public override double ToPhysical(double Logical)
    {
      return Logical;
    }

    public override double ToRaw(double Physical)
    {
      return Physical;
    }

    double IQuantisationLinear.ToPhysicalOffset
    {
      get { return 0.0; }
    }

    double IQuantisationLinear.ToPhysicalGain
    {
      get { return 1.0; }
    }

    public QuantisationNone()  {}

  }

  /// <summary>
  /// Stores the physical-to-raw coefficients and computes the inverse line once, so that ToPhysical
  /// needs no division.
  /// </summary>
  internal abstract class QuantisationLinearBase : Quantisation, IQuantisationLinear
  {
    protected Double offset;
    protected Double gain;
    protected Double revOffset;
    protected Double revGain;

    public QuantisationLinearBase( Double Offset, Double Gain )
    {
      this.offset = Offset;
      this.gain = Gain;

      // Inverting raw = offset + gain * physical gives physical = -offset/gain + raw/gain.
      // Example: offset 10 and gain 2 give revOffset -5 and revGain 0.5, so raw 20 maps back to 5.
      this.revOffset = -Offset/Gain;
      this.revGain = 1.0/Gain;
    }

    /// <summary>
    /// The interface reports the raw-to-physical direction, so it returns the inverse coefficients
    /// rather than the stored ones.
    /// </summary>
    double IQuantisationLinear.ToPhysicalGain
    {
      get
      {
        return revGain;
      }
    }
    double IQuantisationLinear.ToPhysicalOffset
    {
      get
      {
        return revOffset;
      }
    }

  }

  internal class QuantisationLinear : QuantisationLinearBase
  {
     
    /// <summary>
    /// The base constructor runs before this check, so with gain 0 the inverse values come out
    /// non-finite; the exception still keeps the object from being returned.
    /// </summary>
    public QuantisationLinear( Double Offset, Double Gain ) : base( Offset, Gain)
    {
      if( Gain == 0 )
        throw new ArgumentException("Class QuantisationLinear: Gain is zero !" );
    }

    public override eType Type
    {
      get { return eType.Linear; }
    }

    /// <summary>
    /// Equals (Logical - offset) / gain: with offset 10 and gain 2, raw 20 gives 5.
    /// </summary>
    public override double ToPhysical(double Logical)
    {
      return revOffset + Logical * revGain;
    }

    public override double ToRaw(double Physical)
    {
      return offset + Physical * gain;
    }
    

  }

  internal class QuantisationGainOnly : QuantisationLinearBase
  {
    /// <summary>
    /// Offset 0 makes revOffset 0, so the inverse reduces to a multiplication by revGain.
    /// </summary>
    public QuantisationGainOnly( Double Gain): base( 0.0, Gain)
    {
      if( Gain == 0 )
        throw new ArgumentException("Class QuantisationGainOnly: Gain is zero !" );
    }

    public override eType Type
    {
      get { return eType.GainOnly; }
    }

    public override double ToPhysical(double Logical)
    {
      return  Logical * revGain;
    }

    public override double ToRaw(double Physical)
    {
      return  Physical * gain;
    }
  }

  internal class QuantisationOffsetOnly : QuantisationLinearBase
  {
    /// <summary>
    /// Gain 1 makes revGain 1 and revOffset the negated offset, so ToPhysical subtracts the offset:
    /// with offset 3, raw 8 gives 5.
    /// </summary>
    public QuantisationOffsetOnly( Double Offset) : base( Offset, 1.0)
    {}

    public override eType Type
    {
      get { return eType.OffsetOnly; }
    }
    public override double ToPhysical(double Logical)
    {
      return revOffset + Logical;
    }

    public override double ToRaw(double Physical)
    {
      return  offset + Physical;
    }
  }

  #endregion

  internal class UnitTranslators : List<IUnitTranslator>
  {

  }

  /// <summary>
  /// Pass-through translator: both directions return their input unchanged.
  /// </summary>
  internal class UnitTranslator : IUnitTranslator
  {
    public Double SourceToDest( Double sourceValue )
    {
      return sourceValue;
    }

    public Double DestToSource( Double destValue )
    {
      return destValue;
    }
  }
}
