/*
 * On the first visit, uses up both suitcase inventory items and records an event so this runs only
 * once.
 */
using UnityEngine;

public class CinematicKidsroom : MonoBehaviour
{
    private string EVENT_KIDS_ROOM_LUGGAGE = "EVENT_KIDS_ROOM_LUGGAGE";
    // Use this for initialization
    void Start ()
    {
        if(!Model.Instance.IsEventComplete(EVENT_KIDS_ROOM_LUGGAGE))
        {
            Model.Instance.UseInventoryItem("item_suitcase_sam");
            Model.Instance.UseInventoryItem("item_suitcase_luke");
            Model.Instance.EventComplete(EVENT_KIDS_ROOM_LUGGAGE);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
