/*
 * Describes one numeric property of a math library by library id, name and type, plus an optional
 * value description. Equals and GetHashCode use the name, LibraryId and type, so it works as a
 * dictionary key in UserMathLibraryBase, and a descriptor built elsewhere with the same three
 * values finds the reflected property. FullName, Signature and ToString all give "id:name", or
 * just the name when the id is empty.
 */
using System;
using System.Reflection;

namespace Agilent.N5467A.MathLibraryUtilities
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class UdaPropertyInfo
    {
        #region Public Stuff

        /// <summary>
        /// Has an empty LibraryId, a null name and a null type, since the private constructor sets
        /// nothing else.
        /// </summary>
        public static readonly UdaPropertyInfo NullInfo = new UdaPropertyInfo(); // Used to indicate the user has requested a col no longer valid.
        private readonly string mPropertyName;
        private readonly Type mPropertyType;
        private readonly string mValueDescription = string.Empty;
        /// <summary>
        /// Starts false and only SetSignatureError sets it.
        /// </summary>
        private bool mSignatureError;

        /// <summary>
        /// The value description stays empty with this constructor.
        /// </summary>
        public UdaPropertyInfo(string libraryId, string propertyName, Type propertyType)
        {
            LibraryId = libraryId;
            mPropertyName = propertyName;
            mPropertyType = propertyType;
        }

        public UdaPropertyInfo(string libraryId, string propertyName, Type propertyType, string valueDescription)
        {
            LibraryId = libraryId;
            mPropertyName = propertyName;
            mPropertyType = propertyType;
            mValueDescription = valueDescription;
        }

        private UdaPropertyInfo()
        {
            LibraryId = string.Empty;
        }

        /// <summary>
        /// Settable after construction, and it takes part in equality and hashing.
        /// </summary>
        public string LibraryId { get; set; }

        /// <summary>       <para>This is the "simple" name; for example "x".</para>      </summary>
        public string PropertyName
        {
            get
            {
                return mPropertyName;
            }
        }

        public string FullName
        {
            get
            {
                if (String.IsNullOrEmpty(LibraryId))
                {
                    return PropertyName;
                }

                // Id "lib" and name "x" give "lib:x".
                return LibraryId + ":" + PropertyName;
            }
        }

        public string ValueDescription
        {
            get
            {
                return mValueDescription;
            }
        }

        public string Signature
        {
            get
            {
                return this.FullName;
            }
        }

        /// <summary>
        ///   <para>
        ///   This property returns true once SetSignatureError has been called.</para>
        /// </summary>
        public bool SignatureError
        {
            get
            {
                return mSignatureError;
            }
        }

        public Type PropertyType
        {
            get
            {
                return mPropertyType;
            }
        }

        #endregion

        #region Public Methods

        public void SetSignatureError()
        {
            mSignatureError = true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check excludes derived classes.
            if (obj.GetType() != typeof(UdaPropertyInfo)) return false;
            return Equals((UdaPropertyInfo)obj);
        }

        public override string ToString()
        {
            return this.FullName;
        }

        /// <summary>
        /// Hashes the same three fields that Equals compares, counting null as 0 and multiplying by
        /// 397 between them.
        /// </summary>
        public override int GetHashCode()
        {
            int result = mPropertyName != null ? mPropertyName.GetHashCode() : 0;
            result = (result * 397) ^ (LibraryId != null ? LibraryId.GetHashCode() : 0);
            result = (result * 397) ^ (PropertyType != null ? PropertyType.GetHashCode() : 0);
            return result;
        }

        #endregion

        #region InternalStuff

        public bool Equals(UdaPropertyInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The description and the error flag are not compared.
            return Equals(other.mPropertyName, mPropertyName) && Equals(other.LibraryId, LibraryId) && PropertyType.Equals(other.PropertyType);
        }

        #endregion
    }
}
