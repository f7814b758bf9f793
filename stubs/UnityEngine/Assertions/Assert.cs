// Stand-in for Unity's UnityEngine.Assertions.Assert.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(message + (userMessage == null ? "" : "\n" + userMessage))
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            IsTrue(condition, null);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
                throw new AssertionException("Assertion failure. Value was False\nExpected: True", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object o && !o))
                throw new AssertionException("Assertion failure. Value was Null\nExpected: Value was not Null", message);
        }
    }
}
