public enum StageState
{
    ePlay = 0,
    eSucess,
    eFail,
}
