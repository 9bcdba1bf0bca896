// Stand-in for Lean Localization (Lean.Localization.LeanLocalization): no phrase data ships, written for this project.
namespace Lean.Localization
{
    public static class LeanLocalization
    {
        // The phrase name itself stands for its translation.
        public static string GetTranslationText(string name)
        {
            return name;
        }
    }
}
