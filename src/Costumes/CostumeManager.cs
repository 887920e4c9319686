/*
 * Keeps one static, process-wide set of additional unlocked costume names.
 */
using System.Collections.Generic;

namespace Undying.Costumes
{
    public static class CostumeManager
    {
        public static readonly HashSet<string> AdditionalUnlockedCostumes = new HashSet<string>();
    }
}
