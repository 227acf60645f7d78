/*
 * Keeps MinoTixList in step with whether MinoTixGaugeAIBUS.dll exists in the MinoTixCore folder:
 * it removes the "MinoTix" entry when the file is missing and adds it when present.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace DalraNo
{
    partial class MinoTix
    {
        public static void FastCheckOptional()
        {
            if ( !File.Exists( Variables.MinoTixCore + "\\MinoTixGaugeAIBUS.dll" ) )
            {
                int Ind = -1;
                // The loop keeps the last matching index, so only one "MinoTix" entry is removed
                // per call.
                for ( int i = 0; i < MinoTixList.Count; i++ )
                {
                    if ( MinoTixList[ i ] == "MinoTix" ) Ind = i;
                }
                if ( Ind >= 0 ) MinoTixList.RemoveAt( Ind );
            }
            else
            {
                // The Contains check stops repeated calls from adding duplicates.
                if ( !MinoTixList.Contains( "MinoTix" ) ) MinoTixList.Add( "MinoTix" );
            }
        }
    }
}
