// Stand-in for Karamba (KarambaCommon): the KarambaCommon.Rhino name that callers alias; nothing in it is called.
namespace KarambaCommon
{
    public static class Rhino { }
}
