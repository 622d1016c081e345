/*
 * Declares five ordered reference options, from Latest back through older ones, then None.
 */
namespace ZenviNia
{
    internal enum KarambaReference { Latest, Penultimate, Antepenultimate, Preantepenultimate, None }
}
