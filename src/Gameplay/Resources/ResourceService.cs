/*
 * Holds energy, genetics, adaptation and population totals plus the current per-second rates, and
 * raises Changed after each change so views can redraw. The add methods ignore non-positive
 * amounts, and the spend methods either apply in full or leave the totals unchanged. Tick moves
 * energy and genetics by their rates over elapsed time and clamps all three stored totals at zero.
 */
using System;
using UnityEngine;

namespace LORMEVIA.Gameplay.Resources
{
    public class ResourceService
    {
        private const float EnergyUpkeepPerPopulation = 0.05f;
        /// <summary>
        /// With this at 0, population adds no genetics, so the genetics rate equals the passed
        /// bonus alone.
        /// </summary>
        private const float GeneticsPerPopulationPerSecond = 0f;

        public float Energy { get; private set; } = 100;
        public float Genetics { get; private set; } = 50;
        public float Adaptation { get; private set; }
        public float Population { get; private set; } = 50;

        public float EnergyRatePerSecond { get; private set; }
        public float GeneticsRatePerSecond { get; private set; }

        public event Action Changed;

        public void AddEnergy(float amount)
        {
            
            if (amount <= 0f)
            {
                return;
            }

            Energy += amount;
            Changed?.Invoke();
        }

        public bool TrySpendGenetics(float amount)
        {
            // A non-positive amount succeeds with no change and no Changed event.
            if (amount <= 0f)
            {
                return true;
            }

            if (Genetics < amount)
            {
                return false;
            }

            Genetics -= amount;
            Changed?.Invoke();
            return true;
        }

        public void AddAdaptation(float amount)
        {
            if (amount <= 0f)
            {
                return;
            }

            Adaptation += amount;
            Changed?.Invoke();
        }

        public bool TrySpend(float energy, float genetics, float adaptation)
        {
            // All three totals are checked before any is deducted, so a failed spend changes
            // nothing.
            if (Energy < energy || Genetics < genetics || Adaptation < adaptation)
            {
                return false;
            }
            Energy -= energy;
            Genetics -= genetics;
            Adaptation -= adaptation;
            Changed?.Invoke();
            return true;
        }
        public void Tick(
            float deltaTime,
            float geneticsGainMultiplier = 1f,
            float energyRateBonus = 0f,
            float geneticsRateBonus = 0f)
        {
            if (deltaTime <= 0f)
            {
                return;
            }

            float generatedGenetics =
                Population *
                GeneticsPerPopulationPerSecond *
                geneticsGainMultiplier;

            EnergyRatePerSecond =
                energyRateBonus;

            GeneticsRatePerSecond =
                generatedGenetics +
                geneticsRateBonus;

            // e.g. energy 100, rate -5 and deltaTime 0.5 give 97.5; a result below zero is clamped
            // to 0.
            Energy = Math.Max(
                0f,
                Energy +
                    EnergyRatePerSecond *
                    deltaTime);

            Genetics = Math.Max(
                0f,
                Genetics +
                    GeneticsRatePerSecond *
                    deltaTime);

            Adaptation = Math.Max(0f, Adaptation);

            // Changed is raised on every tick, even when no value moved, so subscribed views
            // redraw each tick.
            Changed?.Invoke();
        }
    }
}
