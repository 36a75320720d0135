/*
 * Represents an element of a binary field GF(2^m) as a BitVector of 32-bit words, reduced by a
 * trinomial x^m + x^k1 + 1 or by a pentanomial that adds x^k2 and x^k3. The public constructor
 * checks the parameters and takes its value from an ExponentValue. The private constructor wraps
 * the results of Add, Multiply, Square and Inverse without checks and carries the same m and k
 * values forward. Subtraction is addition, and division multiplies by an inverse found with a
 * polynomial extended Euclid loop.
 */
using System;

internal sealed class BinaryFieldElement : ChainElement
{
    /// <summary>
    /// Tags stored in representation; Inverse sets the k2 and k3 bits of the modulus only for the
    /// pentanomial tag.
    /// </summary>
    private const int Trinomial = 2;
    private const int Pentanomial = 3;

    private readonly int m;
    
    private readonly int k1;
    private readonly int k2;
    private readonly int k3;
    
    private readonly int representation;
    
    /// <summary>
    /// Number of 32-bit words needed to hold m bits, not a count of bits.
    /// </summary>
    private readonly int m_bits;
   
    private readonly BitVector x;
    
    public override int Length
    {
        get { return m; }
    }
	
    public BinaryFieldElement(int m, int k1, int k2, int k3, ExponentValue iec)
    {
        // Rounds m up to whole words: m = 163 gives (163 + 31) >> 5 = 6 words.
        this.m_bits = (m + 31) >> 5;
        this.x = new BitVector(iec, this.m_bits);

        // Both k2 and k3 zero marks a trinomial; otherwise 0 < k2 < k3 must hold, or an
        // ArgumentException is thrown.
        if (k2 == 0 && k3 == 0)
        {
            this.representation = Trinomial;
        }
        else
        {
            if (k2 >= k3)
            {
                throw new ArgumentException("k2 must be smaller than k1");
            }
            if (k2 <= 0)
            {
                throw new ArgumentException("k2 must be larger than 0");
            }
            this.representation = Pentanomial;
        }
        
        // This check runs after the BitVector is built, so a negative value still reaches the
        // BitVector constructor first.
        if (iec.Sign() < 0)
        {
            throw new ArgumentException("field size cannot be negative");
        }
        this.m = m;
        this.k1 = k1;
        this.k2 = k2;
        this.k3 = k3;
    }

    /// <summary>
    /// Skips validation and keeps the given vector without copying it, so callers must pass a
    /// vector nothing else holds.
    /// </summary>
    private BinaryFieldElement(
        int m,
        int k1,
        int k2,
        int k3,
        BitVector x)
    {
        this.m_bits = (m + 31) >> 5;
        this.x = x;
        this.m = m;
        this.k1 = k1;
        this.k2 = k2;
        this.k3 = k3;

        if (k2 == 0 && k3 == 0)
        {
            this.representation = Trinomial;
        }
        else
        {
            this.representation = Pentanomial;
        }
    }
	
    public override ChainElement Add(ChainElement other)
    {
        // Clones first because AddShifted changes the vector it is called on, and adding in place
        // would alter this element.
        BitVector sum = (BitVector)this.x.Clone();
        BinaryFieldElement element = (BinaryFieldElement)other;
        // A cast failure means other is not a BinaryFieldElement, and the cast throws
        // InvalidCastException.
        sum.AddShifted(element.x, 0);
        return new BinaryFieldElement(m, k1, k2, k3, sum);
    }
	
	/// <summary>
	/// Throws ArgumentException when either argument is another ChainElement type or when m, k1,
	/// k2, k3 or representation differ; it returns nothing on success.
	/// </summary>
	public static void CheckCompatible(ChainElement a, ChainElement b)
    {
		BinaryFieldElement c, d;
        if (!(a is BinaryFieldElement) || !(b is BinaryFieldElement))
        {
            throw new ArgumentException("Both parameters must be part of ECPon");
        }
		c = (BinaryFieldElement)a;
		d = (BinaryFieldElement)b;
		
        if (c.m != d.m
            || c.k1 != d.k1
            || c.k2 != d.k2
            || c.k3 != d.k3)
        {
            throw new ArgumentException("Only ECPoints with the same parameters can be added or checked for equality");
        }
        if (c.representation != d.representation)
        {
            throw new ArgumentException();
        }
    }

    public override ChainElement Divide(ChainElement other)
    {
        ChainElement inverse = other.Inverse();
        return Multiply(inverse);
    }

    protected bool HasSameParameters(BinaryFieldElement other)
    {
        return m == other.m
            && k1 == other.k1
            && k2 == other.k2
            && k3 == other.k3
            && representation == other.representation
            && ValueEquals(other);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(obj, this))
        {
            return true;
        }
        BinaryFieldElement other = obj as BinaryFieldElement;
        if (other == null)
        {
            return false;
        }
        return this.HasSameParameters(other);
    }

    /// <summary>
    /// Combines the parameter fields with base.GetHashCode by XOR, while Equals additionally
    /// requires ValueEquals.
    /// </summary>
    public override int GetHashCode()
    {
        return m.GetHashCode()
            ^ k1.GetHashCode()
            ^ k2.GetHashCode()
            ^ k3.GetHashCode()
            ^ representation.GetHashCode()
            ^ base.GetHashCode();
    }

    /// <summary>
    /// Keeps remainder ≡ factorA·x and modulus ≡ factorB·x modulo the field polynomial, starting
    /// from remainder = x, factorA = 1, modulus = the polynomial and factorB = 0. Each pass cancels
    /// the top bit of remainder with a shifted copy of modulus. For a nonzero element, once
    /// remainder is empty, modulus is 1 and factorB is the inverse.
    /// </summary>
    public override ChainElement Inverse()
    {
        BitVector remainder = (BitVector)this.x.Clone();

        BitVector modulus = new BitVector(m_bits);
        modulus.SetBit(m);
        modulus.SetBit(0);
        modulus.SetBit(k1);
        if (representation == Pentanomial)
        {
            modulus.SetBit(k2);
            modulus.SetBit(k3);
        }

        BitVector factorA = new BitVector(m_bits);
        factorA.SetBit(0);
        BitVector factorB = new BitVector(m_bits);

        while (remainder.GetUsedLength() > 0)
        {
            int shift = remainder.GetBitLength() - modulus.GetBitLength();
            // When remainder has the lower degree, both pairs swap, which keeps the invariant and
            // makes shift non-negative.
            if (shift < 0)
            {
                BitVector swapValue = remainder;
                remainder = modulus;
                modulus = swapValue;

                BitVector swapFactor = factorA;
                factorA = factorB;
                factorB = swapFactor;

                shift = -shift;
            }

            // Splits the shift into whole words and leftover bits: shift 37 gives wordShift 1 and
            // bitShift 5.
            int wordShift = shift >> 5;
            int bitShift = shift & 31;

            BitVector shiftedModulus = modulus.ShiftLeft(bitShift);
            remainder.AddShifted(shiftedModulus, wordShift);

            // The same shift and add is applied to the factors, so factorA keeps tracking
            // remainder.
            BitVector shiftedFactor = factorB.ShiftLeft(bitShift);
            factorA.AddShifted(shiftedFactor, wordShift);
        }
        return new BinaryFieldElement(m, k1, k2, k3, factorB);
    }

    public override ChainElement Multiply(ChainElement other)
    {
        BinaryFieldElement element = (BinaryFieldElement)other;
        BitVector product = x.Multiply(element.x, m);
        // k2 and k3 are passed even when they are zero, as they are for a trinomial.
        product.Reduce(m, new int[] { k1, k2, k3 });
        return new BinaryFieldElement(m, k1, k2, k3, product);
    }

    public override ChainElement UnaryPlus()
    {
        return this;
    }

    /// <summary>
    /// Always throws; no square root is computed here.
    /// </summary>
    public override ChainElement SquareRoot()
    {
        throw new ArithmeticException();
    }

    public override ChainElement Square()
    {
        BitVector squared = x.Square(m);
        squared.Reduce(m, new int[] { k1, k2, k3 });
        return new BinaryFieldElement(m, k1, k2, k3, squared);
    }

    /// <summary>
    /// In characteristic 2 every element is its own negative, so subtracting equals adding.
    /// </summary>
    public override ChainElement Subtract(ChainElement other)
    {
        return Add(other);
    }

    public override ExponentValue ToExponentValue()
    {
        return x.ToExponentValue();
    }
}
