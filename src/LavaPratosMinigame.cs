/*
 * A minigame in which alternating right and left arrow presses each remove one unit of sujo and
 * send esponja toward pos2 or pos1. The visible sujeiras shrink in proportion to the sujo left,
 * and reaching zero calls Win.
 */
using UnityEngine;

public class LavaPratosMinigame : IMiniGame {

    public RectTransform esponja;
    public RectTransform pos1;
    public RectTransform pos2;
    public RectTransform[] sujeiras;

    bool right = false;

    public int maxSujo = 5;
    int sujo = 5;

    public float esponjaSpeed = 15;

    /// <summary>
    /// Starting true makes the first Update draw the initial dirt.
    /// </summary>
    bool changed = true;
    protected override void Start() {
        base.Start();
        sujo = maxSujo;
        right = false;

        esponja.transform.position = pos1.transform.position;
        
    }
    protected override void Update()
    {
        // Pressing the same arrow twice in a row counts nothing; only a change of side is counted.
        if (state == Gamestate.playing) {
            if (Input.GetKeyDown(KeyCode.RightArrow) && !right) {
                sujo--;
                right = true;
                changed = true;
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) && right) {
                sujo--;
                right = false;
                changed = true;
            }
            if (right)
                esponja.transform.position = Vector3.MoveTowards(esponja.transform.position,pos2.position,Time.deltaTime*esponjaSpeed);
            else
                esponja.transform.position = Vector3.MoveTowards(esponja.transform.position,pos1.position,Time.deltaTime*esponjaSpeed);
        }
        if (changed) {
            // Example: with maxSujo 5, sujo 3 and 4 sujeiras, perc is 0.6 and 2 stay active. The
            // int cast truncates, so at sujo 1 all of them are already hidden.
            float perc = (float)sujo/maxSujo;

            int amountDirty = (int)(perc * sujeiras.Length);

            for(int i = 0; i<sujeiras.Length;i++)
                sujeiras[i].gameObject.SetActive(i<amountDirty);

            changed = false;
            if (sujo <= 0) {
                Win();
            }
        }
        base.Update();
    }

    
}
