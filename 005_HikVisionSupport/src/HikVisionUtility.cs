/*
 * Namespace holder for HikVisionUtility, which has only an empty constructor.
 */
namespace HikVisionSupport
{
   public class HikVisionUtility
    {
        public HikVisionUtility()
        {}
    }
}
