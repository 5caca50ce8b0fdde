/*
 * Defines an internal class whose only member is an empty constructor.
 */
namespace PDCViewer
{
    class PDCam_ApControl
    {
        /// <summary>
        /// Does no setup, so every instance carries no state.
        /// </summary>
        public PDCam_ApControl()
        {

        }
    }
}
