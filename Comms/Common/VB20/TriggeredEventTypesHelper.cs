/*
 * Static helpers for TriggeredEventTypes: one turns a value into its Description text, and one
 * decides from the value's position in the enum whether the event source is a camera.
 */
using System.ComponentModel;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class TriggeredEventTypesHelper
    {
        public static string GetDescription(TriggeredEventTypes value)
        {
            object[] attributes = value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                return (attributes[0] as DescriptionAttribute).Description;
            }
            return value.ToString();
        }

        /// <summary>
        /// Negative values and IO return false; any other value counts as camera-sourced only if it
        /// is numerically at or below Recording.
        /// </summary>
        public static bool IsSourceACameraForEventType(TriggeredEventTypes triggeredType)
        {
            if ((int)triggeredType < 0 || triggeredType == TriggeredEventTypes.IO)
            {
                return false;
            }
            return triggeredType <= TriggeredEventTypes.Recording;
        }
    }
}
