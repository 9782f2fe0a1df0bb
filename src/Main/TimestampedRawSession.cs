using System;

namespace Main {
    /// <summary>
    /// Pairs a session type code and date with its stored data string.
    /// </summary>
    public class TimestampedRawSession {
        public int type;
        public DateTime date;
        public string encryptedData;

        /// <summary>
        /// Constructor for TimestampedRawSession
        /// </summary>
        /// <param name="type">Type of assessment or therapy session</param>
        /// <param name="date">Date of the session</param>
        /// <param name="encryptedData">Raw session data (as encrypted string)</param>
        public TimestampedRawSession(int type, DateTime date, string encryptedData) {
            // type is kept as a raw int so values outside the Assessments enum can be stored.
            this.type = type;
            this.date = date;
            this.encryptedData = encryptedData;
        }

        /// <summary>
        /// Constructor for TimestampedRawSession
        /// </summary>
        /// <param name="type">Type of assessment</param>
        /// <param name="date">Date of the session</param>
        /// <param name="encryptedData">Raw session data (as encrypted string)</param>
        public TimestampedRawSession(Assessments type, DateTime date, string encryptedData) {
            // Stores the enum as its underlying int so both constructors give the same field form.
            this.type = (int)type;
            this.date = date;
            this.encryptedData = encryptedData;
        }
    }
}
