/*
 * The stage menu shows one level button per unlocked level, rechecked every frame from
 * GameManager.Get.currentLevel, and plays the devil's summon and ending animations as coroutines
 * that GameManager waits on or starts. Summon disables the buttons, fades a full-screen image to
 * white, then red, then clear while revealing the pentagram, and brings in the first demon. Ending
 * spins, shrinks and fades the last demon, shakes and shrinks the pentagram, restores scales and
 * rotation, and re-enables the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public delegate void GameResult();
public class StageMenuManager : MonoBehaviour
{
    public Button[] levels;
    public Image[] demons;
    public RectTransform pentagram;

    public Image fade;
    void Update()
    {
        Refresh();
    }

    void Refresh() {
        for(int i = 0; i< levels.Length;i++) {
            // With currentLevel 1 only the first button shows, and each win reveals one more.
            levels[i].gameObject.SetActive(i<GameManager.Get.currentLevel);
        }
    }

    /// <summary>
    /// An index outside the array hides every demon, and the color reset undoes tints left by
    /// Summon.
    /// </summary>
    public void SetActiveDemon(int d) {
        for (int i = 0; i < demons.Length; i++) {
            demons[i].gameObject.SetActive(i==d);
            demons[i].color = Color.white;
        }
    }

    public IEnumerator Summon() {

        for(int i = 0;i< levels.Length; i++)
            levels[i].interactable = false;

        fade.gameObject.SetActive(true);
        fade.color = Color.clear;
        // Each fade counts t down from time, clamped at zero, so 1-(t/time) rises from 0 to
        // exactly 1 on the last frame whatever the frame rate.
        float time = 0.5f, t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            fade.color = Color.Lerp(Color.clear,Color.white,1-(t/time));
            yield return null;
        }
        time = 0.5f; t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            fade.color = Color.Lerp(Color.white,Color.red,1-(t/time));
            yield return null;
        }
        pentagram.gameObject.SetActive(true);
        time = 1.5f; t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            fade.color = Color.Lerp(Color.red,Color.clear,1-(t/time));
            yield return null;
        }    
        fade.gameObject.SetActive(false);
        yield return new WaitForSeconds(2);
        // The demon starts transparent so that the next fade brings it in from nothing.
        demons[0].color = Color.clear;
        demons[0].gameObject.SetActive(true);
        time = 1.5f; t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            demons[0].color = Color.Lerp(Color.clear,Color.black,1-(t/time));
            yield return null;
        }    
        yield return new WaitForSeconds(1);
        StartCoroutine(Shake(2,demons[0].transform));
        yield return new WaitForSeconds(1);
        time = 1.5f; t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            demons[0].color = Color.Lerp(Color.black,Color.white,1-(t/time));
            yield return null;
        }    
    }

    public IEnumerator Ending() {

        fade.gameObject.SetActive(false);
        fade.color = Color.clear;
        Image demon = demons[demons.Length-1];
        // s keeps the original scale so it can be restored after the shrink drives it toward zero.
        Vector3 s = demon.transform.localScale;
        demon.gameObject.SetActive(true);
        demon.color = Color.white;
        pentagram.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        StartCoroutine(Shake(5,demon.transform));
        yield return new WaitForSeconds(1);
        float time = 2.5f; float t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            demon.transform.Rotate(Vector3.forward * 180 *Time.deltaTime);
            // Scale and alpha both fall to zero over 2.5 seconds while the image spins 180 degrees
            // per second.
            demon.transform.localScale = Vector3.one* t/time;
            demon.color = Color.Lerp(Color.white,Color.clear, 1-(t/time));
            yield return null;
        }
        demon.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(Shake(3.5f,pentagram.transform));
        yield return new WaitForSeconds(1);
        time = 2.5f; t = time;
        while(t>0){
            t = Mathf.Clamp(t-Time.deltaTime,0,time);
            pentagram.transform.localScale = Vector3.one* t/time;
            yield return null;
        }
        pentagram.gameObject.SetActive(false);
        yield return new WaitForSeconds(1);
        
        // Restoring scale and rotation lets a later Summon and Ending start from full-size,
        // upright objects.
        pentagram.transform.localScale = Vector3.one;
        demon.transform.localScale = s;
        demon.transform.rotation = Quaternion.identity;

        for(int i = 0;i< levels.Length; i++)
            levels[i].interactable = true;
    }
    IEnumerator Shake(float time, Transform shaked) {
        Vector3 initial = shaked.position;
        while(time>0) {
            // Offsets are scaled by deltaTime, so at 60 fps each frame's jitter stays within about
            // 0.17 units, and the start position is restored when time runs out.
            shaked.position = initial + new Vector3(Random.Range(-10f,10f),Random.Range(-10f,10f), 0)*Time.deltaTime;
            time-= Time.deltaTime;
            yield return null;
        }
        shaked.position = initial;
    }
}
