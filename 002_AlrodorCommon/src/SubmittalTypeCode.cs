/*
 * Submittal actions numbered 0 to 3: Submit, Approve, Reject, Recall.
 */
namespace Alrodor.Common
{
    public enum SubmittalTypeCode
    {
        Submit = 0,
        Approve = 1,
        Reject = 2,
        Recall = 3
    }
}
