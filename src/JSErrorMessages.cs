/*
 * Turns a save error code into a user-facing message in the device's system language.
 * ErrorToString switches on the error, then inside each case checks Application.systemLanguage
 * against a chain of languages and returns the first match, falling back to English. Every branch
 * of every case returns, so no case falls through to the next. Nothing is cached: the language is
 * read again on each call, so a change of system language shows in the next message.
 */
using UnityEngine;

public class JSErrorMessages
{
	/// <summary>
	/// Names four save failures: a corrupt saved game, no space to write, corruption found while
	/// saving, and no signed-in user; their declaration order gives them the underlying values 0 to
	/// 3.
	/// </summary>
	public enum SAVE_ERROR_MESSAGE { SAVEGAME_CORRUPTED, SAVEGAME_NO_SPACE, SAVING_CORRUPTED, SAVEGAME_NOT_LOGGED };
    /// <summary>
    /// Returns a fixed string for any input and never null; the text is only selected, not
    /// formatted, so callers get the same string each time for the same error and language.
    /// </summary>
    public static string ErrorToString(SAVE_ERROR_MESSAGE error)
    {
        // Each case ends in an else-return, which is what lets this switch compile without break
        // statements.
        switch(error)
        {
            // A corrupted saved game yields a short label rather than a question.
            case SAVE_ERROR_MESSAGE.SAVEGAME_CORRUPTED:
                // Languages are tested in the order Spanish, French, German, Portuguese, Chinese,
                // Traditional Chinese, Italian, Korean, Japanese, Dutch, Greek, Turkish and
                // Russian; any other language, including English, gets the final else.
                if (Application.systemLanguage == SystemLanguage.Spanish) return "Partida guardada corrupta";
                else if (Application.systemLanguage == SystemLanguage.French) return "Sauvegarde endommagée";
                else if (Application.systemLanguage == SystemLanguage.German) return "Gesichertes Spiel ist fehlerhaft";
                else if (Application.systemLanguage == SystemLanguage.Portuguese) return "Jogo salvo corrompido";
                else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    return "存档已损毁";
                else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    return "存檔已損毀";
                else if (Application.systemLanguage == SystemLanguage.Italian) return "Salvataggio corrotto";
                else if (Application.systemLanguage == SystemLanguage.Korean) return "저장 게임 손상";
                else if (Application.systemLanguage == SystemLanguage.Japanese) return "セーブゲームの破損";
                else if (Application.systemLanguage == SystemLanguage.Dutch) return "Savegame beschadigd";
                else if (Application.systemLanguage == SystemLanguage.Greek) return "Το Savegame είναι κατεστραμμένο";
                else if (Application.systemLanguage == SystemLanguage.Turkish) return "Savegame Bozuk";
                else if (Application.systemLanguage == SystemLanguage.Russian) return "Сохраненная игра повреждена";
                else return "Savegame Corrupted";
            // Unlike the corrupted-save label, this message ends by asking whether to retry.
            case SAVE_ERROR_MESSAGE.SAVEGAME_NO_SPACE:
                // Generic Chinese and ChineseSimplified share one branch while ChineseTraditional
                // has its own, so a device that reports plain Chinese gets the simplified text.
                if (Application.systemLanguage == SystemLanguage.Spanish) return "Error al guardar datos debido a espacio insuficiente. ¿Quieres volver a intentarlo?";
                else if (Application.systemLanguage == SystemLanguage.French) return "Erreur lors de l'enregistrement des données en raison d'un espace insuffisant. Voulez-vous réessayer?";
				else if (Application.systemLanguage == SystemLanguage.German) return "Fehler beim Speichern der Daten aufgrund unzureichenden Speicherplatzes. Möchten Sie es erneut versuchen?";
				else if (Application.systemLanguage == SystemLanguage.Portuguese) return "Erro ao salvar dados devido a espaço insuficiente. Você quer tentar de novo?";
				else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    return "储存数据时发生错误，空间不足。是否重试？";
                else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    return "儲存數據時發生錯誤，空間不足。是否重試？";
                else if (Application.systemLanguage == SystemLanguage.Italian) return "Errore durante il salvataggio dei dati a causa di spazio insufficiente. Vuoi riprovare?";
                else if (Application.systemLanguage == SystemLanguage.Korean) return "공간 부족으로 데이터 저장 오류 발생. 다시 시도하시겠습니까?";
                else if (Application.systemLanguage == SystemLanguage.Japanese) return "空き容量がたりないため、データの保存中にエラーが発生しました。再試行しますか？";
                else if (Application.systemLanguage == SystemLanguage.Dutch) return "Fout bij opslaan van gegevens vanwege onvoldoende ruimte. Wil je het opnieuw proberen?";
                else if (Application.systemLanguage == SystemLanguage.Greek) return "Σφάλμα κατά την αποθήκευση δεδομένων λόγω ανεπαρκούς χώρου. Θέλετε να προσπαθήσετε ξανά;";
                else if (Application.systemLanguage == SystemLanguage.Turkish) return "Yetersiz alan nedeniyle veri kaydedilirken hata oluştu. Tekrar denemek ister misin?";
                else if (Application.systemLanguage == SystemLanguage.Russian) return "Ошибка сохранения данных из-за недостатка места. Вы хотите повторить попытку?";
                else return "Error saving data due to insufficient space. Do you want to retry?";
            // Covers corruption detected while writing, as distinct from SAVEGAME_CORRUPTED, which
            // covers an already stored game; this text also asks whether to retry.
            case SAVE_ERROR_MESSAGE.SAVING_CORRUPTED:
                // As in the other cases, English is not tested explicitly; it and any untested
                // language, such as Polish, reach the final else.
                if (Application.systemLanguage == SystemLanguage.Spanish) return "Error al guardar los datos debido a la corrupción de datos de guardado. ¿Quieres volver a intentarlo?";
                else if (Application.systemLanguage == SystemLanguage.French) return "Erreur lors de l'enregistrement des données en raison de la corruption des données. Voulez-vous réessayer?";
				else if (Application.systemLanguage == SystemLanguage.German) return "Fehler beim Speichern der Daten aufgrund von Datenbeschädigungen Möchten Sie es erneut versuchen?";
				else if (Application.systemLanguage == SystemLanguage.Portuguese) return "Erro ao salvar dados devido a uma possível corrupção de dados. Você quer tentar de novo?";
                else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    return "储存数据时发生错误，存档数据损毁。是否重试？";
                else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    return "儲存數據時發生錯誤，存檔數據損毀。是否重試？";
                else if (Application.systemLanguage == SystemLanguage.Italian) return "Errore durante il salvataggio dei dati a causa del danneggiamento dei dati. Vuoi riprovare?";
                else if (Application.systemLanguage == SystemLanguage.Korean) return "저장 데이터 손상으로 데이터 저장 오류 발생. 다시 시도하시겠습니까?";
                else if (Application.systemLanguage == SystemLanguage.Japanese) return "セーブデータが壊れているため、データの保存中にエラーが発生しました。再試行しますか？";
                else if (Application.systemLanguage == SystemLanguage.Dutch) return "Fout bij het opslaan van gegevens vanwege gegevensbeschadiging. Wil je het opnieuw proberen?";
                else if (Application.systemLanguage == SystemLanguage.Greek) return "Σφάλμα κατά την αποθήκευση δεδομένων λόγω αποθήκευσης καταστροφής δεδομένων. Θέλετε να προσπαθήσετε ξανά;";
                else if (Application.systemLanguage == SystemLanguage.Turkish) return "Veri bozulması nedeniyle veri kaydedilirken hata oluştu. Tekrar denemek ister misin?";
                else if (Application.systemLanguage == SystemLanguage.Russian) return "Ошибка сохранения данных из-за повреждения данных сохранения. Вы хотите повторить попытку?";
                else return "Error saving data due to save data corruption. Do you want to retry?";
            // This case has no ChineseTraditional branch, so a device reporting that language
            // falls through to the English text.
            case SAVE_ERROR_MESSAGE.SAVEGAME_NOT_LOGGED:
                // Example: with the system language set to Korean, the Spanish, French, German,
                // Portuguese, Chinese and Italian tests fail and the Korean branch returns.
                if (Application.systemLanguage == SystemLanguage.Spanish) return "Los datos no se guardarán a menos que un usuario esté logueado";
                else if (Application.systemLanguage == SystemLanguage.French) return "Aucune donnée ne sera enregistrée sans être connecté";
				else if (Application.systemLanguage == SystemLanguage.German) return "Wenn du nicht eingeloggt bist, werden keine Daten gespeichert";
				else if (Application.systemLanguage == SystemLanguage.Portuguese) return "É necessário fazer login para salvar dados";
				else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    return "沒有登入時，數據將不會被儲存";
                else if (Application.systemLanguage == SystemLanguage.Italian) return "Non verranno salvati dati senza prima effettuare l'accesso";
                else if (Application.systemLanguage == SystemLanguage.Korean) return "로그인하지 않으면 데이터가 저장되지 않습니다";
                else if (Application.systemLanguage == SystemLanguage.Japanese) return "ログインしないとデータは保存されません";
                else if (Application.systemLanguage == SystemLanguage.Dutch) return "Er worden geen gegevens opgeslagen zonder ingelogd te zijn";
                else if (Application.systemLanguage == SystemLanguage.Greek) return "Δεν θα αποθηκευτούν δεδομένα χωρίς να συνδεθείτε";
                else if (Application.systemLanguage == SystemLanguage.Turkish) return "Oturum açmadan hiçbir veri kaydedilmeyecek";
                else if (Application.systemLanguage == SystemLanguage.Russian) return "Данные не будут сохранены без входа в систему";
                else return "No data will be saved without being signed in";
            // Reached only for a value outside the four named members, such as an integer 7 cast
            // to the enum; this text is not translated.
            default: return "Unknown error detected";
        }
    }

}
