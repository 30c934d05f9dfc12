/*
 * Models a creature's survival as two Substance pools, fluids and flesh, which drain over time and
 * are refilled by drinking and eating. Each update adds the elapsed time to the age and drains
 * both pools at rates scaled by the current flesh amount. The creature is marked dead once either
 * pool falls below its limit, and a dead creature no longer updates. Both addFlesh and addFluids
 * must have been called before update or any amount property is used, since these read both pools.
 */
using EditorFactories;

namespace ni.ai.creature
{
    public class Creature
    {
        private double myLifeSeconds = default(double);

        private bool myAlive = true;

        private Substance myFluids;
        private Substance myFlesh;

        protected void addFlesh(Substance flesh)
        {
            myFlesh = flesh;
        }

        protected void addFluids(Substance fluids)
        {
            myFluids = fluids;
        }    
        
        private Substance Fluids
        {
            get { return myFluids; }
            set { myFluids = value; }
        }

        public bool IsAlive
        {
            get { return myAlive; }
        }

        public double AgeInSeconds
        {
            get { return myLifeSeconds; }
        }

        public double Weight
        {
            get { return myFlesh.Amount + myFluids.Amount; }
        }

        public double Flesh
        {
            get { return myFlesh.Amount; }
        }

        public double Fluid
        {
            get { return myFluids.Amount; }
        }

        public double FluidNormal
        {
            get { return myFluids.Normal; }
        }

        public double Dehydration
        {
            get { return myFluids.Percentage; }
        }

        public double Slim
        {
            get { return myFlesh.Percentage; }
        }

        public void update(double timeInSeconds)
        {
            if(!myAlive) return;

            myLifeSeconds += timeInSeconds;

            // fluids
            myFluids.update(timeInSeconds, myFlesh.Amount * myFluids.RateInSeconds);
            if(myFluids.Amount < myFluids.Limit)
            {
                myAlive = false;
            }

            // flesh
            myFlesh.update(timeInSeconds, myFlesh.Amount * myFlesh.RateInSeconds);
            if(myFlesh.Amount < myFlesh.Limit)
            {
                myAlive = false;
            }
        }

        public void drink(double amount)
        {
            myFluids.absorbFluid(amount);
        }

        public void eat(double amount)
        {
            myFlesh.absorbFluid(amount);
        }

        public void report()
        {

        }        
    }

    /// <summary>
    /// Tracks one quantity against its starting (normal) amount, with a lower limit, a per-second
    /// drain rate and a factor for refills. Refills cap the amount at normal.
    /// </summary>
    public class Substance
    {
        private double myNormal;
        private double myLimit;
        private double myAmount;
        private double myRateInSeconds;
        private double myAbsorbCoeff;

        private const double SECONDS_PER_DAY = 86400.0;

        /// <summary>
        /// percentLimit is the fraction of normal that may be lost, and rateCoeff times
        /// rateInSeconds is spread over the seconds of a day. Example: amount 50 and percentLimit
        /// 0.2 give a limit of 40; rate 2 with coeff 0.5 gives 1/86400 per second. A non-positive
        /// normal, limit or rate throws, so percentLimit has to stay below 1.
        /// </summary>
        public Substance(double amount, double percentLimit, double rateInSeconds, double absorbCoeff, double rateCoeff)
        {
            this.myAbsorbCoeff = absorbCoeff;
            this.myNormal = myAmount = amount;
            this.myLimit = myNormal - (percentLimit * myNormal);

            myRateInSeconds = (rateCoeff * rateInSeconds) / SECONDS_PER_DAY;

            if(myNormal <= 0)
            {
                throw new ModuleConfigException("myNormal must be positive: " + myNormal);
            }
            if(myLimit <= 0)
            {
                throw new ModuleConfigException("myLimit must be positive: " + myLimit);
            }
            if(myRateInSeconds <= 0)
            {
                throw new ModuleConfigException("myRateInSeconds must be positive: " + myRateInSeconds);
            }

        }

        public double Amount
        {
            get { return myAmount; }
        }

        public double Normal
        {
            get { return myNormal; }
        }

        public double Limit
        {
            get { return myLimit; }
        }

        public double RateInSeconds
        {
            get { return myRateInSeconds; }
        }

        /// <summary>
        /// Fraction lost from normal: normal 50 with amount 40 gives 0.2. Because refills cap at
        /// normal and the amount starts at normal, this stays at or above 0.
        /// </summary>
        public double Percentage
        {
            get { return (myNormal - myAmount) / myNormal; }
        }

        public void update(double timeInSeconds, double rateInSeconds)
        {
            myAmount -= timeInSeconds * rateInSeconds;
        }

        /// <summary>
        /// Adds the amount times the absorb factor, then caps at normal. Example: normal 50, amount
        /// 45, absorbing 10 with factor 0.8 gives 53, which is capped to 50.
        /// </summary>
        public void absorbFluid(double amount)
        {
            myAmount += amount * myAbsorbCoeff;
            if(myNormal < myAmount)
            {
                myAmount = myNormal;
            }
        }
    }


}
