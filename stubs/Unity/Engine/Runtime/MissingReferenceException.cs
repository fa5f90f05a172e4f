// Stand-in for Unity's UnityEngine.MissingReferenceException (UnityEngine.CoreModule): thrown when
// code reaches an object that has been destroyed.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
