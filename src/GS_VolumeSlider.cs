/*
 * A settings slider with only the base behaviour: the label updates and no setting is written.
 */
using UnityEngine;

public class GS_VolumeSlider : GS_SliderBase
{
 
}
