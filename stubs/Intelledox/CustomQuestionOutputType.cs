// Stand-in for the Intelledox Infiniti extension SDK.
namespace Intelledox.Model
{
    public enum CustomQuestionOutputType
    {
        String
    }
}
