using UnityEngine;

// Container to hold the items that need to be active in the kitchen
public class PuzzleC2A1KitchenItems : MonoBehaviour {
    public GameObject bowl;
    public GameObject measuringCupM;
    public GameObject measuringCupS;
    public GameObject recipe;
    public GameObject plate;
    public GameObject pancakes;

	// Use this for initialization
    private void Start() {
	    // Items already used here are shown in place.
	    measuringCupM.SetActive(Model.Instance.IsItemUsed("item_c2a1_measuringcup_m"));
	    measuringCupS.SetActive(Model.Instance.IsItemUsed("item_c2a1_measuringcup_s"));
	    recipe.SetActive(Model.Instance.IsItemUsed("item_c2a1_recipe"));
        // The bowl stays while the pancake mix can still be picked up.
        bowl.SetActive(Model.Instance.IsItemObtainable("item_c2a1_pancakemix"));

        plate.SetActive(!Model.Instance.IsEventComplete(Events.EVENT_ID_C2A1_MIX_COOKED));
        pancakes.SetActive(plate.activeSelf == false && Model.Instance.IsItemObtainable("item_c2a1_pancakes"));
	}
	
}
