/*
 * Declares small contracts for things that can be used, killed, gain experience, be sold, or act
 * as bosses.
 */
using UnityEngine;


public interface IUsable
{
    void Use();
}

public interface IKillable
{
    void Dead();
}

public interface IExperience
{
    void GainExperience(int amount);
}

public interface ISellable
{
    void Sell();
}

public interface IBoss
{
    void ShowDialog();
    void Powerup();
}
