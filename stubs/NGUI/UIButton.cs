// Stand-in for NGUI's UIButton: holds the onClick callback list.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
}
