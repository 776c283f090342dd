/*
 * Cycles through the weapon objects in weaponArr when the change button is pressed, skipping
 * weapons the player lacks. The static currentIndexWeapon keeps the choice across instances, and
 * Start reselects it. A switch deactivates every weapon and sends each one Deselect, then
 * activates one and sends it DrawWeapon, which the weapon scripts handle.
 */
using UnityEngine;
using System.Collections;

public class WeaponManager : MonoBehaviour
{

    public GameObject[] weaponArr;
    public static int currentIndexWeapon = 0;
    public CNAbstractController ChangeButton ;

    private bool flag;
    
    void Start(){
        SelectWeapon(currentIndexWeapon);
    }

    public void changeWeapon(){
        currentIndexWeapon += 1;
        
        bool check = false;
        
        // Indices 0 and 1 are always accepted, as is anything past 7. Indices 2 to 6 need the
        // matching StaticManager flag, and 7 needs a grenade. For example, from index 1 with no
        // AK47 but an M4a1, index 2 is skipped and 3 is accepted.
        while( check == false ){
        	
        	switch( currentIndexWeapon ){
        		case 2: {if( StaticManager.hasAK47 ) check = true; else currentIndexWeapon += 1; } break; 
        		case 3:{ if( StaticManager.hasM4a1 ) check = true; else currentIndexWeapon += 1; } break;
        		case 4: {if( StaticManager.hasShotGun ) check = true; else currentIndexWeapon += 1; } break;
        		case 5: {if( StaticManager.hasAwpSniper ) check = true; else currentIndexWeapon += 1; } break;
        		case 6: {if( StaticManager.hasRPG ) check = true; else currentIndexWeapon += 1; } break;
        		case 7: {if( StaticManager.numGrenade > 0 ) check = true; else currentIndexWeapon += 1; } break;
        		default :{ check = true; } break;
        	}
        }

        // If the loop runs past the last element, selection wraps to 0. With eight weapons and
        // none of 2 to 7 owned, index 1 advances to 8 and wraps.
        if (currentIndexWeapon > weaponArr.Length - 1)
            currentIndexWeapon = 0;
        DeselectWeapon();
        SelectWeapon(currentIndexWeapon);
    }


    void Update(){
        // flag makes one press switch only once. It clears when the button is no longer reported
        // down.
        if( ((CNButton)ChangeButton).GetButtonDown("Fire1") && !flag){
            flag = true;
            changeWeapon();
        }
        if( !((CNButton)ChangeButton).GetButtonDown("Fire1") ){
            flag = false;
        }
    }

    IEnumerable wait(){
        yield return new WaitForSeconds(0.8f);
    }

    void DeselectWeapon(){
        for (int i = 0; i < weaponArr.Length; i++){
            weaponArr[i].SendMessage("Deselect", SendMessageOptions.DontRequireReceiver);
            weaponArr[i].SetActive(false);
        }
    }

    void SelectWeapon(int i){
        weaponArr[i].SetActive(true);
        // This SendMessage requires a receiver, so every entry needs a DrawWeapon method.
        weaponArr[i].SendMessage("DrawWeapon");
    }

}
