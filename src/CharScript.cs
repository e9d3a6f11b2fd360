/*
 * Keyboard test rig for a character's Animator. Start picks a random set of attack animation
 * indices and a stance. Update then maps WASD to turning and the MoveTilt blend, and single keys
 * to Roll, attack, Stagger, Fall and Knockout triggers. Holding Space sets turbo, which raises
 * MoveTilt from 0.2 to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharScript : MonoBehaviour {

	private Animator anim;

    bool turbo = false;

    List<int> lightAttacks = new List<int>();
    List<int> heavyAttacks = new List<int>();
    List<int> specialAttacks = new List<int>();

    // Use this for initialization
    void Start ()
    {
        anim = GetComponent<Animator>();
        
        
        //Randomize attacks
        int r;
        //Light
        for(int i = 0; i < 4; i++)
        {
            // The int overload of Random.Range excludes its maximum, so r is 0 to 5. Redrawing on
            // duplicates yields four distinct light indices, and the loop ends because only four
            // of the six values are needed.
            r = Random.Range(0, 6);
            while(lightAttacks.Contains(r))
            {
                r = Random.Range(0, 6);
            }
            lightAttacks.Add(r);
        }

        //Heavy
        for (int i = 0; i < 2; i++)
        {
            // Same redraw loop, giving two distinct heavy indices from 0 to 5.
            r = Random.Range(0, 6);
            while (heavyAttacks.Contains(r))
            {
                r = Random.Range(0, 6);
            }
            heavyAttacks.Add(r);
        }

        //Special
        r = Random.Range(0, 4);
        // Only one special index is stored, so SpecialAttack plays that same one for the object's
        // lifetime.
        specialAttacks.Add(r);

        //Stance
        anim.SetFloat("Stance", Random.Range(0, 4));
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            // Each frame this turns from localRotation toward a world yaw of -90 degrees by
            // deltaTime*5 of the remaining angle. At 60 fps that is about 8% per frame, so the
            // turn eases in rather than snapping.
            Quaternion rot = Quaternion.Euler(new Vector3(0, -90, 0));
            transform.rotation = Quaternion.Slerp(transform.localRotation, rot, Time.deltaTime * 5);

            if (turbo)
            {
                anim.SetFloat("MoveTilt", 1);
            }
            else
            {
                anim.SetFloat("MoveTilt", 0.2f);
            }
        }
        // W, D and S repeat this block with yaws of 0, 90 and 180. When two keys are held both
        // blocks run, and the later block writes the rotation last.
        if (Input.GetKey(KeyCode.W))
        {
            Quaternion rot = Quaternion.Euler(new Vector3(0, 0, 0));
            transform.rotation = Quaternion.Slerp(transform.localRotation, rot, Time.deltaTime * 5);

            if (turbo)
            {
                anim.SetFloat("MoveTilt", 1);
            }
            else
            {
                anim.SetFloat("MoveTilt", 0.2f);
            }
        }
        if (Input.GetKey(KeyCode.D))
        {
            Quaternion rot = Quaternion.Euler(new Vector3(0, 90, 0));
            transform.rotation = Quaternion.Slerp(transform.localRotation, rot, Time.deltaTime * 5);

            if (turbo)
            {
                anim.SetFloat("MoveTilt", 1);
            }
            else
            {
                anim.SetFloat("MoveTilt", 0.2f);
            }
        }
        if (Input.GetKey(KeyCode.S))
        {
            Quaternion rot = Quaternion.Euler(new Vector3(0, 180, 0));
            transform.rotation = Quaternion.Slerp(transform.localRotation, rot, Time.deltaTime * 5);

            if (turbo)
            {
                anim.SetFloat("MoveTilt", 1);
            }
            else
            {
                anim.SetFloat("MoveTilt", 0.2f);
            }
        }

        // Releasing any movement key zeroes MoveTilt even while another is still held, and that
        // key's block sets it again on the next frame.
        if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.S))
        {
            anim.SetFloat("MoveTilt", 0);
        }

        if(Input.GetKeyDown(KeyCode.E))
        {
            Roll();
        }

        if(Input.GetKeyDown(KeyCode.U))
        {
            LightAttack();
        }

        if(Input.GetKeyDown(KeyCode.I))
        {
            HeavyAttack();
        }

        if(Input.GetKeyDown(KeyCode.O))
        {
            SpecialAttack();
        }

        if (Input.GetKeyDown(KeyCode.J))
        {
            Stagger();
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            Fall();
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            Knockout();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            turbo = true;
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            turbo = false;
        }
    }

    public void Roll()
    {
        anim.SetTrigger("Roll");
    }

    public void LightAttack()
    {
        // The index is drawn from a list filled in Start, so Start must already have run. The int
        // Range excludes Count, which keeps r a valid index.
        int r = Random.Range(0, lightAttacks.Count);
        anim.SetInteger("LightAttackIndex", lightAttacks[r]);
        anim.SetTrigger("LightAttack");
    }

    public void HeavyAttack()
    {
        int r = Random.Range(0, heavyAttacks.Count);
        anim.SetInteger("HeavyAttackIndex", heavyAttacks[r]);
        anim.SetTrigger("HeavyAttack");
    }

    public void SpecialAttack()
    {
        int r = Random.Range(0, specialAttacks.Count);
        anim.SetInteger("SpecialAttackIndex", specialAttacks[r]);
        anim.SetTrigger("SpecialAttack");
    }

    public void Stagger()
    {
        anim.SetTrigger("Stagger");
    }

    public void Fall()
    {
        // Fall and Knockout draw a fresh index from 0 to 3 on every call rather than from a fixed
        // list.
        int r = Random.Range(0, 4);
        anim.SetInteger("FallIndex", r);
        anim.SetTrigger("Fall");
    }

    public void Knockout()
    {
        int r = Random.Range(0, 4);
        anim.SetInteger("KnockoutIndex", r);
        anim.SetTrigger("Knockout");
    }
}
