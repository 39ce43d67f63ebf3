/*
 * Exception whose message is a resource text formatted with the value and its lower and upper
 * limits.
 */
using System;

namespace MAT.Types
{
    public class OutOfRangeException :Exception
    {

        public OutOfRangeException( Double value, Double lowerLimit, Double upperlimit )
            :base( string.Format( App.Properties.Resources.strOutOfRangeException, value, lowerLimit, upperlimit ))
        {
        }
    }
}
