/*
 * Applies the customize string to the sibling PlayerCustomize once, on the first Update after
 * Start.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerCustomize))]
public class PlayerCustomizeMe : MonoBehaviour
{
    public  string  customize;
    protected   bool    custom;
    
    void    Start()
    {
        custom = false;
    }

    void    Update()
    {
        if (!custom)
        {
            GetComponent<PlayerCustomize>().ConfigurePlayer(customize);
            custom = true;
        }
    }
}
