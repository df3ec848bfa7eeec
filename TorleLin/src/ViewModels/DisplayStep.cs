/*
 * Orders a flow's stages: step one, step two, a rating step, then done.
 */
namespace TorleLin.ViewModels
{
    public enum DisplayStep
    {
        Step1,
        Step2,
        RatingStep,
        Done
    }
}
