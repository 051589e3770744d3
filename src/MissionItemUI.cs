/*
 * Displays one mission objective line with an optional "count/max" counter. Init stores the id and
 * max and builds the counter text in a reused StringBuilder; UpdateAmount rewrites it with a new
 * count. Finish starts a delay timer whose callback forces the counter to max, recolours both
 * labels and shows the completed marker. IOnRestart restores the original colours and hides the
 * marker. Both IOnRestart and IDestroy stop any pending timer.
 */
using System.Text;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.ui;
using UnityEngine;

public class MissionItemUI : MonoBehaviour, IRestart
{
    [ SerializeField ]
    private float delayShowCompletedMark = 0.25f;
    [ SerializeField ]
    private UILabel textLbl;
    [ SerializeField ]
    private UILabel objectivesLbl;
    [ SerializeField ]
    private GameObject markerCompletedGO;
    [ SerializeField ]
    private Color originalColor = Color.white;
    [ SerializeField ]
    private Color completedColor = Color.white;
    /// <summary>
    /// This builder is reused for every update. A capacity of 8 is only a starting size, and it
    /// grows when needed.
    /// </summary>
    private StringBuilder amountString = new StringBuilder( 8 );
    private string maxObjectivesStr = string.Empty;
    private uint id;
    private uint maxAmount;
    private uint timerId;
    public uint GetId { get{ return id; } }
    public void Init( string text, uint id, uint maxAmount )
    {
        this.id = id;
        markerCompletedGO.SetActive( false );
        textLbl.text = text;
        this.maxAmount = maxAmount;
        // A max of 0 means there is no counter, so the label stays empty. Otherwise Init("Kill",
        // 3, 5) builds "/5" and shows "0/5".
        if ( maxAmount == 0 )
        {
            maxObjectivesStr = "";
            amountString.Remove( 0, amountString.Length );
            amountString.Append( "" );
        }
        else
        {
            maxObjectivesStr = "/" + this.maxAmount;
            amountString.Remove( 0, amountString.Length );
            amountString.Append( "0" );
            amountString.Append( maxObjectivesStr );
        }
        objectivesLbl.text = this.maxAmount == 0 ? "" : amountString.ToString();
    }
    public void UpdateAmount( uint amount )
    {
        // Counters with a max of 0 have no label, so they are never updated.
        if ( maxAmount == 0 )
        {
            return;
        }
        amountString.Remove( 0, amountString.Length );
        // The amount is not clamped, so an amount of 7 with a max of 5 shows "7/5".
        amountString.Append( amount.ToString() );
        amountString.Append( maxObjectivesStr );
        objectivesLbl.text = amountString.ToString();
    }
    public void Finish()
    {
        timerId = EG_Core.GetInstance().StartTimerId( delayShowCompletedMark, this, (cacheAction)=>
        {
            ( cacheAction.Context as MissionItemUI ).ShowCompletedMarker();
        });
    }
    public void IOnRestart()
    {
        textLbl.color = originalColor;
        objectivesLbl.color = originalColor;
        markerCompletedGO.SetActive( false );
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
    }
    public void IDestroy()
    {
        textLbl = null;
        markerCompletedGO = null;
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
    }
    private void ShowCompletedMarker()
    {
        // The counter is forced to max, for example "5/5", whatever amount was last reported.
        UpdateAmount( maxAmount );
        textLbl.color = completedColor;
        objectivesLbl.color = completedColor;
        markerCompletedGO.SetActive( true );
    }
}
