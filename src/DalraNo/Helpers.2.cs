using System;
using System.Windows;
using Ini;

namespace DalraNo
{
    static partial class Helpers
    {
        public static double ParseVersionString( string v )
        {
            string[] tmp = v.Split('.');
            double result = 0d;
            for ( int i = 0; i < 4; i++ )
            {
                if ( tmp.Length > i )
                {
                    try
                    {
                        result = result + ( double.Parse( tmp[ i ] ) / Math.Pow( 255d, i ) );
                    }
                    catch
                    {
                        result = 0;
                        i = 4;
                    }
                }
            }
            return result * 255 * 255 * 255;
        }
    }
}
