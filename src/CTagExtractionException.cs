/*
 * Exception type for tag extraction failures that carries a reason message and the inner exception
 * it wraps.
 */
using System;

namespace OpennessInterface
{
    public class CTagExtractionException : ApplicationException
    {
        public CTagExtractionException(string strSiemensReason, Exception innerException) : base(strSiemensReason, innerException)
        {
        }
    }
}
