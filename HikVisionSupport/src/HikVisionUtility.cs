/*
 * Namespace holder for HikVisionUtility, which has only an empty constructor.
 */
namespace HikVisionSupport
{
   public partial class HikVisionUtility
    {
        public HikVisionUtility()
        {}
    }
}
