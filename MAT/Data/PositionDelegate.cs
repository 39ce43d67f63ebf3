/*
 * Declares a callback that turns a local sample into a double position.
 */
using MAT.Document;
using MAT.COM;

namespace MAT.Data
{
    public delegate double PositionDelegate(sLocalSample index);
}
