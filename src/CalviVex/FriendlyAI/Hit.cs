/*
 * Plays the civilian's hit reaction and hit sound on entry, with no check for death first. The
 * first update hands over to flee, so a struck civilian always moves on to fleeing.
 */
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class Hit : State
    {
        FriendlyNpcController NPC;
        State transition;
        State flee;
        SoundEffect friendlyHit = SoundEffect.HumanNPCGetHit;

        public override void Init(FriendlyNpcController npc)
        {
            this.NPC = npc;
            transition = NPC.allStates["transition"];
            flee = NPC.allStates["flee"];
        }

        public override void EnterState()
        {
            NPC.StartHit();
            NPC.GSM.soundManager.PlaySoundEffect(friendlyHit);
        }

        public override State UpdateState()
        {
            return flee;

        }

        public override void ExitState()
        {



        }
    }
}
