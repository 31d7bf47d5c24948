/// <summary>
/// Names the scenes to load, numbered from zero in declared order.
/// </summary>
public enum SceneLoadMode
{
    eSceneLogo,
    eSceneTitle,
    eSceneMain,
    eScenePlay
}
