/*
 * Two value types wrap a sample position as a uint, keeping global and local positions apart.
 * Either one converts implicitly to uint, but converting between them must be written out
 * explicitly. Arithmetic, equality and hashing all work on Pos alone.
 */
namespace MAT.Data
{
  public struct sGlobalSample
  {
    public uint Pos;

    public sGlobalSample(uint pos)
    {
      this.Pos = pos;
    }

    /// <summary>
    /// The implicit conversion lets a sample stand wherever a uint is expected, for example as an
    /// index. It also means two different sample kinds can be compared once both are widened to
    /// uint.
    /// </summary>
    public static implicit operator uint(sGlobalSample o)
    {
      return o.Pos;
    }

    /// <summary>
    /// The explicit conversion copies Pos unchanged; no offset between global and local numbering
    /// is applied here.
    /// </summary>
    public static explicit operator sLocalSample(sGlobalSample o)
    {
      return new sLocalSample(o.Pos);
    }

    /// <summary>
    /// o is a copy, so the caller's value is untouched. In an unchecked context a negative offset
    /// wraps: Pos 10 + (-3) casts -3 to 4294967293 and the sum wraps to 7.
    /// </summary>
    public static sGlobalSample operator +(sGlobalSample o, int offset)
    {
      o.Pos += (uint)offset;
      return o;
    }

    public static sGlobalSample operator -(sGlobalSample o, int offset)
    {
      o.Pos -= (uint)offset;
      return o;
    }

    public static bool operator ==(sGlobalSample o1, sGlobalSample o2)
    {
      return o1.Pos == o2.Pos;
    }

    public static bool operator !=(sGlobalSample o1, sGlobalSample o2)
    {
      return o1.Pos != o2.Pos;
    }

    public override bool Equals(object o)
    {
      if (!(o is sGlobalSample)) return false;
      return ((sGlobalSample)o).Pos == this.Pos;
    }

    /// <summary>
    /// Positions above int.MaxValue reinterpret as negative hash codes. Equal positions still give
    /// equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
      return (int)Pos;
    }

  } // struct sGlobalSample

  public struct sLocalSample
  {
    public uint Pos;

    public sLocalSample(uint pos)
    {
      this.Pos = pos;
    }

    public static implicit operator uint(sLocalSample o)
    {
      return o.Pos;
    }

    public static explicit operator sGlobalSample(sLocalSample o)
    {
      return new sGlobalSample(o.Pos);
    }

    public static sLocalSample operator +(sLocalSample o, int offset)
    {
      o.Pos += (uint)offset;
      return o;
    }

    public static sLocalSample operator -(sLocalSample o, int offset)
    {
      o.Pos -= (uint)offset;
      return o;
    }

    /// <summary>
    /// Only sLocalSample defines ++ and --, built on + and - with the same unsigned wrap, so 0
    /// decremented becomes uint.MaxValue.
    /// </summary>
    public static sLocalSample operator ++(sLocalSample o)
    {
      return o + 1;
    }

    public static sLocalSample operator --(sLocalSample o)
    {
      return o - 1;
    }

    public static bool operator ==(sLocalSample o1, sLocalSample o2)
    {
      return o1.Pos == o2.Pos;
    }

    public static bool operator !=(sLocalSample o1, sLocalSample o2)
    {
      return o1.Pos != o2.Pos;
    }

    public override bool Equals(object o)
    {
      if (!(o is sLocalSample)) return false;
      return ((sLocalSample)o).Pos == this.Pos;
    }

    public override int GetHashCode()
    {
      return (int)Pos;
    }

  } // struct sLocalSample

} // namespace
