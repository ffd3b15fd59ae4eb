/*
 * Declares the stages a setting run reports, numbered 0 through 4 from initial to end, and the
 * delegate signature for display-update events.
 */
using System;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    #region Progress Status
    /// <summary>
    /// ProgressStatus enumerator
    /// </summary>
    public enum ProgressStatus
    {
        Inital  = 0,
        Reading = 1,
        Setting = 2,
        Label = 3,
        End = 4
    }
    #endregion

    #region 各種イベントハンドラ
    /// <summary>
    /// DisplayUpdateイベントで使用するデリゲート
    /// </summary>
    public delegate void DisplayUpdateEventHandler(object sender, EventArgs e);
    #endregion
}
