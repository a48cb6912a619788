// Stand-in for the ArabicSupport package (ArabicSupport.ArabicFixer), which no registry serves: a placeholder giving the namespace only.
namespace ArabicSupport { public static class ArabicFixer { } }
