using System.Net.Mail;
using UnityEngine;

/// <summary>
/// Mails a submitted map to the game's maker: the map's name as the subject, its saved text as the
/// body.
/// </summary>
public class Emailer : MonoBehaviour
{
    public string SmtpServer;
    public int SmtpPort = 25;
    public string FromAddress;
    public string ToAddress;

    public void SendAnEmail(string mapData, string mapName)
    {
        using (MailMessage mail = new MailMessage(FromAddress, ToAddress))
        using (SmtpClient smtp = new SmtpClient(SmtpServer, SmtpPort))
        {
            mail.Subject = "Map: " + mapName;
            mail.Body = mapData;
            smtp.Send(mail);
        }
    }
}
