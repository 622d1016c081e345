namespace ZenviNia.GH
{
    // Marker interfaces: ggGHEventHandler tests components for them to pick the group a component
    // solves in (import, first, others, staged).
    public interface ggGHDecomposeComponent { }
    public interface ggGHFirstSolve { }
    public interface ggGHImportModel { }
    public interface ggGHStaged { }
}
