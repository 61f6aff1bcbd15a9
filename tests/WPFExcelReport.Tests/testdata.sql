-- The tests' own rows. gb() stores Chinese text as INTEX does: GB2312 bytes read as Latin-1.
CREATE FUNCTION gb(t TEXT) RETURNS TEXT LANGUAGE sql AS 'SELECT convert_from(convert_to(t, ''GBK''), ''LATIN1'')';

INSERT INTO LIEFDAT VALUES ('00', 'L001', 'WEAVE', gb('一织厂')), ('00', 'L002', 'SIZE', gb('浆纱厂')),
    ('00', 'L003', 'FINISH', gb('染整厂')), ('00', 'L004', 'DYE', gb('染纱厂'));
INSERT INTO KDSTAMM VALUES ('00', '1001', gb('华美服饰'));
INSERT INTO VKPOS VALUES ('00', 'K1', '000100', '001', 'NA', 'N', '1001', 'CA-1', gb('府绸'), 'BLUE', 500000, 20260101, 20260301);

-- ABPOS: MANDANT KRS LFD POS AUFART ART VAR FARBE BESCHICH ERLKZ LIEFNR WVDAT LIEFDAT ERLDAT STARTDAT EALFM RESMGE SOLLMENGE1 5 8 RESSTK ZUGSTK
INSERT INTO ABPOS VALUES
    ('00', 'PR', '000001', '001', 'PR', 'W1001', '01', gb('本白'), '', ' ', 'L001', 20260105, 20260215, 0, 20260110, 0, 0, 120000, 0, 0, 0, 0),
    ('00', 'PR', '000002', '001', 'PR', 'W1001', '01', gb('本白'), '', ' ', 'L001', 20260105, 20260215, 0, 20260110, 0, 0, 80000, 0, 0, 0, 0),
    ('00', 'PR', '000003', '001', 'PR', 'W1001', '01', gb('本白'), '', 'J', 'L001', 20251105, 20251215, 20251210, 20251110, 0, 0, 50000, 0, 0, 0, 0),
    ('00', 'DI', '000010', '001', 'DI', 'W1001', '01', gb('本白'), '', ' ', 'L001', 20260101, 20260220, 0, 20260101, 0, 0, 120000, 0, 0, 0, 0),
    ('00', 'VA', '000020', '001', 'VA', 'F1001', '01', gb('本白'), gb('幅宽150cm'), ' ', 'L003', 0, 20260310, 0, 0, 0, 0, 110000, 0, 0, 0, 0),
    ('00', 'VW', '000030', '001', 'VW', 'WP40', '01', 'RAW', '', ' ', 'L002', 20260112, 20260120, 20260118, 20260112, 0, 0, 250000, 0, 12, 0, 0),
    ('00', 'GP', '000040', '001', 'GP', 'W1001', '01', gb('本白'), '', ' ', 'L001', 0, 20260301, 20260228, 0, 0, 0, 120000, 0, 0, 0, 0),
    ('00', 'YD', '000050', '001', 'YD', 'C40S', '01', gb('藏青'), '', ' ', 'L004', 0, 20260108, 0, 20260102, 0, 0, 80000, 5000, 0, 0, 0);

-- ABAUFM: MANDANT KRS LFD POS APOS DIKRS DILFD DIPOS VKAUFTYP VKKRS VKLFD VKPOS RESMG
INSERT INTO ABAUFM VALUES
    ('00', 'PR', '000001', '001', '0001', 'DI', '000010', '001', 'K', 'K1', '000100', '001', 1200000),
    ('00', 'PR', '000003', '001', '0001', 'DI', '000010', '001', NULL, NULL, NULL, NULL, 0),
    ('00', 'PR', '000001', '001', '0002', NULL, NULL, NULL, 'A', 'VA', '000020', '001', 0),
    ('00', 'DI', '000010', '001', '0001', NULL, NULL, NULL, 'A', 'PR', '000001', '001', 0),
    ('00', 'VW', '000030', '001', '0001', NULL, NULL, NULL, 'A', 'DI', '000010', '001', 0),
    ('00', 'GP', '000040', '001', '0001', NULL, NULL, NULL, 'A', 'DI', '000010', '001', 0),
    ('00', 'YD', '000050', '001', '0002', NULL, NULL, NULL, 'A', 'PR', '000001', '001', 500000),
    ('00', 'YD', '000050', '001', '0003', NULL, NULL, NULL, 'A', 'VW', '000030', '001', 300000);

-- ABFOLGE: MANDANT KRS LFD POS AFOLGE AGANG KENNUNG MANUELKZ LIEFNR MNRKRS MLFDNR MPOS ISTARTDAT IENDDAT RUECKDAT
INSERT INTO ABFOLGE VALUES
    ('00', 'PR', '000001', '001', '020', 'WB', 'RP', 'N', 'L001', 'WL', '0012', '01', 20260110, 0, 0),
    ('00', 'DI', '000010', '001', '020', 'WB', '', 'N', 'L001', '', '', '', 0, 0, 0),
    ('00', 'VA', '000020', '001', '030', 'VE', '', 'N', 'L003', '', '', '', 0, 0, 0),
    ('00', 'VW', '000030', '001', '010', 'SZ', '', 'N', 'L002', '', '', '', 20260112, 0, 20260119),
    ('00', 'YD', '000050', '001', '010', 'FA', '', 'N', 'L004', '', '', '', 20260102, 0, 0);

INSERT INTO WASTAMM VALUES ('W1001', '01', 'R-2401', 5250);
INSERT INTO GSDAT VALUES ('00', 'C40S', '01', 'H-77');

-- GAAUF: KRS LFD POS SA ART VAR FARBE KG1..KG7
INSERT INTO GAAUF VALUES
    ('PR', '000001', '001', '711', 'Y40S', '01', gb('白'), 10000, 0, 2000, 0, 5000, 3000, 0),
    ('PR', '000002', '001', '711', 'Y40S', '01', gb('白'), 10000, 0, 4000, 0, 6000, 0, 0),
    ('VW', '000030', '001', '723', 'C40S', '01', 'RAW', 30000, 0, 0, 0, 30000, 0, 0),
    ('YD', '000050', '001', '713', 'C40S', '01', gb('藏青'), 50000, 0, 0, 0, 20000, 0, 0);
INSERT INTO ZUTEI VALUES ('PR', '000001', '001', 20260105);

INSERT INTO BABST VALUES ('VW', '000030', '001', 'B1', '000001', gb('缸1'), 12500, 12400),
    ('VW', '000030', '001', 'B1', '000002', gb('缸1'), 12500, 12500);
INSERT INTO BABEW VALUES ('VW', '000030', '001', 'B1', '000001', '13', 20260118);
INSERT INTO BSFARB VALUES ('00', 'WP40', '01', 'RAW', gb('原色'));
