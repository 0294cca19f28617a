/*
 * Declares named Boolean trace switches that the logging code checks before it writes. Each
 * BooleanSwitch takes its on or off value from the switches section of the application
 * configuration, under the first constructor string. It is off when no entry exists.
 */
using System.Diagnostics;

namespace MIVIRIO
{
  public class DebugTraceSwitches
  {
    /// <summary>
    /// Global gate for debug output: EventLogger.LogDebug writes only while this switch is on, in
    /// addition to any switch passed in.
    /// </summary>
    static public BooleanSwitch appSwitchLogDebug = new BooleanSwitch("LogDebugSwitch", "Switch in app config" );
    /// <summary>
    /// Global gate for EventLogger.LogPerf, checked the same way as the debug switch.
    /// </summary>
    static public BooleanSwitch appSwitchLogPerf = new BooleanSwitch("LogPerfSwitch", "Switch in app config");
    /// <summary>
    /// The remaining switches are category gates that callers can pass as the appSwitch argument of
    /// the EventLogger methods.
    /// </summary>
    static public BooleanSwitch appSwitchLogScan = new BooleanSwitch("LogScanSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogTally = new BooleanSwitch("LogTallySwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogTallyVerify = new BooleanSwitch("LogTallyVerifySwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogChangeJournal = new BooleanSwitch("LogChangeJournalSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogFileWatch = new BooleanSwitch("LogFileWatchSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogEngine = new BooleanSwitch("LogEngineSwitch", "Switch in app config file");
    static public BooleanSwitch appSwitchLogEngineShadowCopy = new BooleanSwitch("LogShadowCopySwitch", "Switch in app config" );
    static public BooleanSwitch appSwitchLogScheduler = new BooleanSwitch("LogSchedulerSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogMiscellaneous = new BooleanSwitch("LogMiscellaneousSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogEvent = new BooleanSwitch("LogEventSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogUpgrade = new BooleanSwitch("LogUpgradeSwitch", "Switch in app config");
    static public BooleanSwitch appSwitchLogRuleParameters = new BooleanSwitch("LogRuleParametersSwitch", "Switch in WDRulesEngine config file");
    static public BooleanSwitch appSwitchBackupLogRuleParameters = new BooleanSwitch("LogBackupRuleParametersSwitch", "Switch in WDRulesEngine config file");
  }
}
