/*
 * Builds a four-by-five grid of level buttons for the current map, unlocking those up to the saved
 * progress and sending clicks to the shop scene. Start stores the saved pass count in
 * StaticManager.levelPass, which playGame checks again before it sets StaticManager.level and
 * loads the shop. Escape goes back to map selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLevelScript : MonoBehaviour {

    public GameObject button;

    // Use this for initialization
    void Start () {
        // The default of 1 means a map with nothing saved opens only level 1. The key joins
        // "levelPass" with the map index.
        StaticManager.levelPass = PlayerPrefs.GetInt("levelPass"+StaticManager.currentMapIndex,1);

        Transform  panel = GameObject.Find("Canvas").transform.FindChild("Panel");

        int levelPre = 1;

        for( int i = 0 ; i < 4 ; i ++ ){
            for( int j = 0 ; j < 5; j++ ){
                GameObject bt = Instantiate(button);
                bt.transform.SetParent(panel);
                bt.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
                // Rows step down by 92 and columns step right by 150. For example, column j=4 in
                // row i=3 lands at (300, -176).
                bt.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-300+ j*150 , 100 - i*92 ,0 );  

                if( levelPre <= StaticManager.levelPass ){
                    bt.transform.FindChild("Text").gameObject.SetActive(true);
                    bt.transform.FindChild("Box").gameObject.SetActive(true);
                    bt.transform.FindChild("Lock").gameObject.SetActive(false);
                    bt.transform.FindChild("Text").GetComponent<Text>().text = ""+levelPre;
                    // Each listener captures its own copy of the level number. Capturing levelPre
                    // itself would make every button see its final value of 21.
                    int temp = levelPre;
                    bt.GetComponent<Button>().onClick.AddListener( ()=>{ playGame(temp);  } );
                }else{
                    bt.transform.FindChild("Text").gameObject.SetActive(false);
                    bt.transform.FindChild("Box").gameObject.SetActive(false);
                    bt.transform.FindChild("Lock").gameObject.SetActive(true);
                    // Locked buttons pass 1000, and playGame returns without loading while
                    // levelPass is below that.
                    bt.GetComponent<Button>().onClick.AddListener( ()=>{ playGame(1000);  } );
                }

                levelPre++;

            }
        }
	}
	
	public void playGame ( int level ) {
	   if( level > StaticManager.levelPass ){
            return;
        }
        StaticManager.level = level;
        Application.LoadLevelAsync("shop");
	}


    public void nextScene () {
       Application.LoadLevelAsync("shop");
    }


    void Update(){
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevelAsync("selectmap");
        }
    }
}
