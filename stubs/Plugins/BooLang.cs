// Stand-in for the Boo.Lang runtime (Boo.Lang.Runtime.RuntimeServices), which no registry serves:
// only EqualityOperator, the == that compiled Boo/UnityScript code calls, as a plain comparison.
namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>True when both are null, or when the left one equals the right one.</summary>
        public static bool EqualityOperator(object lhs, object rhs)
        {
            return Equals(lhs, rhs);
        }
    }
}
