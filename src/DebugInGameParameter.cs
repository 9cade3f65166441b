/*
 * Holds four tunable timer values for in-game debugging, exposed in the inspector and through
 * properties. Start reads each from SaveData with a default (9.0 for the three-combo timer, 3.0
 * for the others), and SetSaveData writes all four back under the same keys and then saves, so
 * edits persist only after that call.
 */
using UnityEngine;

/// <summary>ゲーム内デバッグパラメーター</summary>
public class DebugInGameParameter : TBsingletonMonoBehaviour<DebugInGameParameter> 
{
    /// <summary>インスタンス名</summary>
    private const string INSTANCE_NAME = "DebugInGameParameter" ;

    [SerializeField]
    private float _skillTimer ;
    /// <summary>スキル時のタイマー</summary>
    public float SkillTimer {  get { return _skillTimer ; } set { _skillTimer = value ; } }

    [SerializeField]
    private float _threeComboSkillTimer ;
    /// <summary>3comboスキルタイマー</summary>
    public float ThreeComboSkillTimer { get { return _threeComboSkillTimer ; } set { _threeComboSkillTimer = value ; } }

    [SerializeField]
    private float _timeChanceTimer ;
    /// <summary>TimerChance時のタイマー</summary>
    public float TimeChanceTimer { get { return _timeChanceTimer ; } set { _timeChanceTimer = value ; } }

    [SerializeField]
    private float _itemChanceTimer ;
    /// <summary>ItemChance時のタイマー</summary>
    public float ItemChanceTimer { get { return _itemChanceTimer ; } set { _itemChanceTimer = value ; } }

    /// <summary>起動時</summary>
    private void Start()
    {
        // Values read here overwrite whatever the inspector set, since Start runs after the
        // component is created.
        _skillTimer = SaveData.GetFloat( "skill_timer", 3.0f ) ;
        _threeComboSkillTimer = SaveData.GetFloat( "three_combo_skill_timer", 9.0f ) ;
        _timeChanceTimer = SaveData.GetFloat( "time_chance_timer", 3.0f ) ;
        _itemChanceTimer = SaveData.GetFloat( "item_chance_timer", 3.0f ) ;
    }

    /// <summary>インスタンス作成</summary>
    public static void CreateInstance()
    {
        // Each call adds a new object named INSTANCE_NAME with the component; its Start then loads
        // the saved values.
        var	obj = new GameObject( INSTANCE_NAME ) ;
        obj.AddComponent<DebugInGameParameter>() ;
    }
    
    /// <summary>内容をセーブファイルに書き込む</summary>
    public void SetSaveData()
    {
        // Keys must match those read in Start, or saved values are not picked up on the next run.
        SaveData.SetFloat( "skill_timer", _skillTimer ) ;
        SaveData.SetFloat( "three_combo_skill_timer", _threeComboSkillTimer ) ;
        SaveData.SetFloat( "time_chance_timer", _timeChanceTimer ) ;
        SaveData.SetFloat( "item_chance_timer", _itemChanceTimer ) ;
        SaveData.Save() ;
    }

}
