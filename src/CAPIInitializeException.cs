/*
 * Exception type for API initialization failures that carries a reason message and the inner
 * exception it wraps.
 */
using System;

namespace OpennessInterface
{
    public class CAPIInitializeException : ApplicationException
    {
        public CAPIInitializeException(string strSiemensReason, Exception innerException) : base(strSiemensReason, innerException)
        {
        }
    }
}
