/*
 * Sets up a spawned character in Start. Unless it is tagged blitz or has shield in its tag, it
 * picks one of 25 materials at random, and that index decides its name and whether it is tagged
 * Enemy or Friend. A single forward force then launches it, and its health bar is coloured by tag.
 * Update keeps the bar's fill at health over the health captured at the end of Start. Once health
 * reaches zero, Update destroys the object, and also destroys it through Photon when in a room.
 * Collisions with objects whose name contains "bullet" destroy the bullet. SwitchCharacter and
 * DeployEnemy step through the materials array with the shared current index.
 */
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour {

    /// <summary>
    /// Starting health set in the Inspector; Start may double it before copying it into maxHealth.
    /// </summary>
    public int health;
    public int speed;
    public GameObject character;
    public int maxEnemies;
    /// <summary>
    /// Copied from health at the end of Start, after any doubling, and used as the denominator of
    /// the health bar fill.
    /// </summary>
    int maxHealth;
    public Image healthBar;
    int currentEnemies;
    /// <summary>
    /// Index into materials shared by SwitchCharacter and DeployEnemy; it starts at 0.
    /// </summary>
    int current;
    Renderer rend;
    /// <summary>
    /// Indexed by the random roll in Start, so it needs at least 25 entries; the switch maps each
    /// index to one name and one team tag.
    /// </summary>
    public Material[] materials = new Material[25];




    // Use this for initialization
    void Start () {

        gameObject.SetActive(true);

        // give a random material to the character
        rend = transform.GetComponent<Renderer>();
        // only if we are not dealing with a blitz
        if (transform.tag != "blitz" && !transform.tag.Contains("shield"))
        {
            
            // Random.Range with int arguments excludes the upper bound, so index runs from 0 to 24
            // and matches the switch cases one to one.
            int index = Random.Range(0, 25);
            rend.material = materials[index];

            // for each character, correspond to a material and tag the enemy or friend
            switch (index)
            {
                case 0:
                    transform.tag = "Enemy";
                    transform.name = "Ash";
                    break;
                case 1:
                    transform.tag = "Friend";
                    transform.name = "Bandit";
                    break;
                case 2:
                    transform.tag = "Enemy";
                    transform.name = "Blackbeard";
                    break;
                case 3:
                    transform.tag = "Enemy";
                    transform.name = "Blitz";
                    break;
                case 4:
                    transform.tag = "Enemy";
                    transform.name = "Buck";
                    break;
                case 5:
                    transform.tag = "Friend";
                    transform.name = "Castle";
                    break;
                case 6:
                    transform.tag = "Friend";
                    transform.name = "Caviera";
                    break;
                case 7:
                    transform.tag = "Friend";
                    transform.name = "Doc";
                    break;
                case 8:
                    transform.tag = "Friend";
                    transform.name = "Echo";
                    break;
                case 9:
                    transform.tag = "Friend";
                    transform.name = "Frost";
                    break;
                case 10:
                    transform.tag = "Enemy";
                    transform.name = "Fuze";
                    break;
                case 11:
                    transform.tag = "Enemy";
                    transform.name = "Glaz";
                    break;
                case 12:
                    transform.tag = "Enemy";
                    transform.name = "Hibana";
                    break;
                case 13:
                    transform.tag = "Friend";
                    transform.name = "Jager";
                    break;
                case 14:
                    transform.tag = "Friend";
                    transform.name = "Kapkan";
                    break;
                case 15:
                    transform.tag = "Enemy";
                    transform.name = "Montagne";
                    // Only this case changes health; maxHealth is copied afterwards, so the bar
                    // still starts full, e.g. health 100 becomes 200 and maxHealth is 200.
                    health = health * 2;
                    break;
                case 16:
                    transform.tag = "Friend";
                    transform.name = "Mute";
                    break;
                case 17:
                    transform.tag = "Friend";
                    transform.name = "Pulse";
                    break;
                case 18:
                    transform.tag = "Friend";
                    transform.name = "Rook";
                    break;
                case 19:
                    transform.tag = "Enemy";
                    transform.name = "Sledge";
                    break;
                case 20:
                    transform.tag = "Friend";
                    transform.name = "Smoke";
                    break;
                case 21:
                    transform.tag = "Enemy";
                    transform.name = "Thatcher";
                    break;
                case 22:
                    transform.tag = "Enemy";
                    transform.name = "Thermite";
                    break;
                case 23:
                    transform.tag = "Enemy";
                    transform.name = "Twitch";
                    break;
                case 24:
                    transform.tag = "Friend";
                    transform.name = "Valkyrie";
                    break;

            }
        }
        else
        {
            // Objects tagged blitz or with shield in the tag keep their own tag and material and
            // only receive this name.
            transform.name = "Blitz's Headphones";
        }
        
        // add a force to make them move towards the main player all the time
        Rigidbody rb = transform.gameObject.GetComponent<Rigidbody>();
        // Applied once, in Start; speed plus the shared GunScript.speedBonus sets how hard it is
        // pushed along its facing direction.
        rb.AddForce(transform.forward * (speed + GunScript.speedBonus));

        // if it is a friendly character, make the health bar green
        if(transform.tag == "Friend")
        {
            // Friends get a green bar, Enemy and blitz tags get red, and any other tag keeps the
            // bar's existing colour.
            healthBar.color = new Color32(26, 255, 0, 255);
        } else if ( transform.tag == "Enemy" || transform.tag == "blitz")
        {
            healthBar.color = new Color32(255, 0, 0, 255);
        }


        maxHealth = health;
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("something got hit");
        if (collision.gameObject.name.Contains("bullet"))
        {
            Destroy(collision.gameObject);
        }

        // Names containing shield and the Montagne character also log when a bullet hits them.
        if (transform.name.Contains("shield") || transform.name == "Montagne")
        {
            if (collision.gameObject.name.Contains("bullet"))
            {
                // destroy the bullet
                Destroy(collision.gameObject);
                Debug.Log("the bullet hit the shield");
            }
        }
    }

    // Update is called once per frame
    void Update () {

        // sets the health bar
        healthBar.fillAmount = (float)health / (float)maxHealth;
        
        // Destroy is deferred to the end of the frame, so the Photon destroy below still refers to
        // the same object within this call.
        if (health <= 0)
        {
            
            // to delete the game object
            Destroy(gameObject);

            // to delete the networked object
            if(PhotonNetwork.inRoom)
            {
                PhotonNetwork.Destroy(gameObject);
            }
            
        }
	}

    /// <summary>
    /// Applies the material at current, then advances current and wraps to 0 after the last
    /// element; with 25 materials, successive calls show 0, 1, …, 24, 0.
    /// </summary>
    public void SwitchCharacter()
    {
        Debug.Log(current.ToString());
        rend.material = materials[current];

        if (current < materials.Length - 1)
        {
            current++;
        } else
        {
            current = 0;
        }
    }

    // Used to deploy an enemy at a random position
    private void DeployEnemy()
    {

        // The comparison is <=, so with maxEnemies 3, spawns happen at counts 0, 1, 2 and 3, four
        // in all.
        if(currentEnemies <= maxEnemies)
        {
            Debug.Log("deploying " + currentEnemies.ToString());
            // first, switch the material once in a while

            // get the renderer object
            rend = transform.GetComponent<Renderer>();
            rend.material = materials[current];

            // Unlike SwitchCharacter, current stops at the last index here instead of wrapping.
            if (current < materials.Length - 1)
            {
                current++;
            }
            

            // then, move it towards the player
            Rigidbody rb = transform.gameObject.GetComponent<Rigidbody>();
            rb.AddForce(transform.forward * speed);

            // get a random position for it to spawn
            Vector3 tempPos = new Vector3(Random.Range(-5f, 5f), 1, Random.Range(-0.5f, 0.5f));

            // loop until we find a valid position
            while (tempPos.x > 3 && tempPos.z > 3)
            {
                tempPos = new Vector3(Random.Range(-5f, 5f), 1, Random.Range(-0.5f, 0.5f));
            }

            // rotate so it spawns in the right direction
            Vector3 targetPosition = transform.position - tempPos;
            // targetPosition points from the spawn point to this object; zeroing y keeps the
            // rotation level, so the new character faces this object horizontally.
            targetPosition.y = 0;
            Quaternion tempRotation = Quaternion.LookRotation(targetPosition);

            // Plain Instantiate, not PhotonNetwork.Instantiate, so this spawn exists only on the
            // local client.
            Instantiate(character, tempPos, tempRotation);

            currentEnemies++;
        }
    }
}
