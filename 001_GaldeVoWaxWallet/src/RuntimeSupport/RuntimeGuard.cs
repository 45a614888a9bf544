/*
 * Declares an internal class whose static constructor, Initialize method and instance constructor
 * have empty bodies, each marked NoInlining so the JIT keeps it as a separate call.
 */
using System.Runtime.CompilerServices;

namespace RuntimeSupport
{
    internal class RuntimeGuard
    {
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RuntimeGuard()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RuntimeGuard()
        {
        }
    }
}
