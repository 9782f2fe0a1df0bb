/*
 * Holds an institution's profile strings. The string constructor splits a pipe-separated record
 * whose first field is the plain id and whose next seven fields are each decrypted with the same
 * key.
 */
using UnityEngine;

public class Institution
{
    public string id = "", name = "", address = "", country = "", phone = "", email = "", institution_type = "", description = "";

    public Institution() { }

    public Institution(string data)
    {
        // Fewer than eight parts throws IndexOutOfRangeException; extra parts are ignored.
        string[] d = data.Split('|');

        id = d[0];
        name = Encryption.Decrypt(d[1], "YOUR_ENCRYPTION_KEY");
        address = Encryption.Decrypt(d[2], "YOUR_ENCRYPTION_KEY");
        country = Encryption.Decrypt(d[3], "YOUR_ENCRYPTION_KEY");
        phone = Encryption.Decrypt(d[4], "YOUR_ENCRYPTION_KEY");
        email = Encryption.Decrypt(d[5], "YOUR_ENCRYPTION_KEY");
        institution_type = Encryption.Decrypt(d[6], "YOUR_ENCRYPTION_KEY");
        description = Encryption.Decrypt(d[7], "YOUR_ENCRYPTION_KEY");
    }
}
