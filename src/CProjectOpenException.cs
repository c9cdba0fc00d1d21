/*
 * Exception type for project open failures that carries a reason message and the inner exception
 * it wraps.
 */
using System;

namespace OpennessInterface
{
    public class CProjectOpenException : ApplicationException
    {
        public CProjectOpenException(string strSiemensReason, Exception innerException) : base(strSiemensReason, innerException)
        {
        }
    }
}
