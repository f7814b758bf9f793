using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RaldaVio.SDK.EditorSDK.Helpers
{
    public static class EditorHelper
    {
        /// <summary>
        /// The class that called the method which calls this one (the caller's caller).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Type CallingClass()
        {
            // NoInlining keeps this method as frame 0, so frame 1 is its direct caller. GetFrames
            // may return null.
            var frames = new StackTrace().GetFrames();
            if (frames == null || frames.Length < 2)
                return null;

            // The direct caller's class is skipped, so the first different class further up is
            // returned.
            var callee = frames[1].GetMethod()?.DeclaringType;

            for (int i = 2; i < frames.Length; i++)
            {
                var type = frames[i].GetMethod()?.DeclaringType;
                if (type == null || type == callee)
                    continue;

                // Lambdas and iterators live in compiler-made nested classes: report their declaring class.
                while (type.DeclaringType != null && type.Name.StartsWith("<"))
                    type = type.DeclaringType;

                return type;
            }

            // Also reached when every outer frame belongs to the caller's own class.
            return null;
        }
    }
}
