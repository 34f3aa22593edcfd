/*
 * Exception the batch classes throw on invalid use, with an optional message.
 */
using System;

namespace PSM_Pygmy_Lib
{
    public class BatchException : Exception
    {
        public BatchException() { }

        public BatchException(string message)
            : base(message) { }
    }

}
