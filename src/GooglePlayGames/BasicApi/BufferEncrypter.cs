namespace GooglePlayGames.BasicApi
{
    // Manages encrypting buffers passed by the client. Clients using features that take
    // buffers should provide a buffer encrypter if the buffer can contain personally
    // identifiable information (PII) of any kind (such as userIds, user names, email
    // addresses, geographic location, etc).
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
