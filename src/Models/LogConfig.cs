/*
 * Switches for writing debug, error, info and trace logs; each one defaults to true.
 */
using System;

namespace pelnoLio.Models
{
    public class LogConfig
    {        
            public Boolean IsWriteDebug { get; set; } = true;
            public Boolean IsWriteError { get; set; } = true;
            public Boolean IsWriteInfo { get; set; } = true;
            public Boolean IsWriteTrace { get; set; } = true;
    }
}
