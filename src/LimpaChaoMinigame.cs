/*
 * A minigame in which the player moves rc with the input axes and wins after touching sujos
 * objects tagged "sujo". Start gathers every tagged object, then randomly destroys extras until
 * exactly sujos remain, or lowers sujos to the number found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LimpaChaoMinigame : IMiniGame {
    public int sujos;
    public RigidChar rc;
    public List<RectTransform> sujeira = new List<RectTransform>();
    public float speed = 10;
    protected override void Start()
    {
        base.Start();
        GameObject[] sujos = GameObject.FindGameObjectsWithTag("sujo");
        foreach(GameObject s in sujos)
            sujeira.Add(s.transform as RectTransform);

        if (this.sujos > sujeira.Count)
            this.sujos = sujeira.Count;
        else
        while(this.sujos < sujeira.Count) {
            int index = Random.Range(0,sujeira.Count);
            Destroy(sujeira[index].gameObject);
            sujeira.RemoveAt(index);
        }
        rc.OnTrigger += TriggerSujo;
    }
    protected override void Update()
    {
        if (state == Gamestate.playing) {
            float x = Input.GetAxis("Horizontal");
            float y = Input.GetAxis("Vertical");

            Rigidbody2D rb = rc.GetComponent<Rigidbody2D>();

            // The body is driven only during play; outside it the last velocity is left as it is.
            rb.velocity = new Vector3(x,y,0)*speed;
        }
        base.Update();
    }

    void TriggerSujo(Collider2D c) {
        // Each tagged trigger destroys that object and lowers the remaining count, and reaching
        // zero calls Win.
        if (c.tag == "sujo") {
            Destroy(c.gameObject);
            sujos--;
            if (sujos <= 0) {
                Win();
            }
        }
    }

}
