/*
 * Holds naming strings for a data stream and its paired settings stream as plain settable
 * properties, with no logic and no validation.
 */
using System;
using System.Collections.Concurrent;
using SQPulseBrokerCommon;
using EdgeClient;
using Core.TypeSystem;
using SQPulseBrokerResources.Properties;
using LogLevel = EdgeClient.LogLevel;

namespace SQPulseBrokerHostService.Pulse
{
    public class MMSStreamMetadata
    {
        #region Public Members

        /// <summary>
        /// Every property is null until a caller sets it.
        /// </summary>
        public string Name { get; set; }
        public string Group { get; set; }
        public string Type { get; set; }
        public string UserType { get; set; }
        public string SettingsName { get; set; }
        public string SettingsGroup { get; set; }
        public string SettingType { get; set; }

        #endregion

    }
}
