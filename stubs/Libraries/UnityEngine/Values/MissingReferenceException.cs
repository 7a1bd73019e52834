// Stand-in for Unity's UnityEngine.MissingReferenceException: thrown on use of an object that has been destroyed.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }
}
